using UnityEngine;

/// <summary>
/// The store's list: one item a character, in Players order, then the random item last.
/// </summary>
public class Scroller : MonoBehaviour
{
	/// <summary>
	/// Picks the item nearest the centre of the view, the x of this list's parent. A locked
	/// character can't be picked; the random item always can.
	/// </summary>
	public bool Select()
	{
		float centre = transform.parent.position.x;
		int index = 0;
		for (int i = 1; i < transform.childCount; i++)
		{
			if (Mathf.Abs(transform.GetChild(i).position.x - centre) < Mathf.Abs(transform.GetChild(index).position.x - centre))
				index = i;
		}

		if (index < transform.childCount - 1 && DB.IsLocked(index))
			return false;

		DB.SetSelectedChar(index);
		return true;
	}
}
