using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The saved game data, kept as PlayerPrefs ints and saved at each change.
/// </summary>
public static class DB
{
	/// <summary>
	/// Counts a start toward the rate and the share prompts.
	/// </summary>
	public static void AppStarts()
	{
		Set("rate", PlayerPrefs.GetInt("rate") + 1);
		Set("share", PlayerPrefs.GetInt("share") + 1);
	}

	/// <summary>
	/// Not yet rated, and at least 3 starts counted since the counter was last set.
	/// </summary>
	public static bool CanRate()
	{
		return PlayerPrefs.GetInt("rated") == 0 && PlayerPrefs.GetInt("rate") >= 3;
	}

	public static void SetRate(int starts)
	{
		Set("rate", starts);
	}

	public static void SetRatable(int rated)
	{
		Set("rated", rated);
	}

	public static bool CanShare()
	{
		return PlayerPrefs.GetInt("shared") == 0 && PlayerPrefs.GetInt("share") >= 3;
	}

	public static void SetShare(int starts)
	{
		Set("share", starts);
	}

	public static void SetShareable(int shared)
	{
		Set("shared", shared);
	}

	public static void SetChars(int count)
	{
		Set("chars", count);
	}

	public static void Unlock(int index)
	{
		Set("char" + index, 1);
	}

	public static bool IsLocked(int index)
	{
		return PlayerPrefs.GetInt("char" + index) == 0;
	}

	/// <summary>
	/// The unlocked character indexes in order.
	/// </summary>
	public static int[] CharsIndex()
	{
		List<int> chars = new List<int>();
		for (int i = 0; i < PlayerPrefs.GetInt("chars"); i++)
		{
			if (!IsLocked(i)) chars.Add(i);
		}
		return chars.ToArray();
	}

	public static int GetSelectedChar()
	{
		return PlayerPrefs.GetInt("selected");
	}

	public static void SetSelectedChar(int index)
	{
		Set("selected", index);
	}

	public static int GetBestDigs()
	{
		return PlayerPrefs.GetInt("digs");
	}

	/// <summary>
	/// Keeps the highest level reached.
	/// </summary>
	public static void AddDigs(int level)
	{
		if (level > GetBestDigs()) Set("digs", level);
	}

	public static int GetCurrentTankLevel()
	{
		return PlayerPrefs.GetInt("tank");
	}

	public static void SetCurrentTankLevel(int level)
	{
		Set("tank", level);
	}

	public static void AddCurrentTankLevel(int drops)
	{
		Set("tank", GetCurrentTankLevel() + drops);
	}

	/// <summary>
	/// 50 at first; the first gift raises it to 100.
	/// </summary>
	public static int GetTankTarget()
	{
		return PlayerPrefs.GetInt("target", 50);
	}

	public static void SetTankTarget(int target)
	{
		Set("target", target);
	}

	public static bool IsMuted()
	{
		return PlayerPrefs.GetInt("muted") == 1;
	}

	public static void SetMuted(bool muted)
	{
		Set("muted", muted ? 1 : 0);
	}

	static void Set(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
