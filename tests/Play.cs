using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example host afresh, as a player would: its own PlayerPrefs file, a fixed
/// seed, and what Debug.Log prints kept in Log.
/// </summary>
public abstract class Play
{
    protected readonly StringWriter Log = new StringWriter();
    readonly string prefs = Path.GetTempFileName();

    protected Play()
    {
        PlayerPrefs.FilePath = prefs;
        UnityEngine.Random.InitState(3);
        Console.SetOut(Log);
    }

    /// <summary>Starts a scene, with stored values such as "tank=45" when given.</summary>
    protected void Start(string scene, params string[] stored)
    {
        if (stored.Length > 0) File.WriteAllLines(prefs, stored);
        PlayerPrefs.FilePath = prefs;
        Session.Start(scene);
        Do("wait 0.1");
    }

    protected static string Do(string command) => Session.Do(command);

    /// <summary>Runs frames until done, at most for the seconds given; the status lines seen on the way.</summary>
    protected static string Until(Func<bool> done, float seconds = 10)
    {
        string seen = "";
        for (float t = 0; t < seconds && !done(); t += Time.deltaTime) seen += Do("wait 0.02") + "\n";
        Assert.True(done(), seen.Split('\n').Reverse().Skip(1).FirstOrDefault());
        return seen;
    }

    protected static GameObject Tagged(string tag) => GameObject.FindGameObjectWithTag(tag);
    protected static GameObject Named(string name) => Host.objects.First(g => g.name == name && !g.prefab);
    protected static Player Character => Tagged("Player").GetComponent<Player>();
    protected static PipeMaker Pipe => Tagged("Pipe").GetComponent<PipeMaker>();
    protected static int Drops => int.Parse(GameObject.FindGameObjectsWithTag("DropBoard").Last().GetComponentInChildren<TextMesh>().text);

    /// <summary>Plays from the menu until the game runs.</summary>
    protected static void PlayGame()
    {
        Do("button play");
        Until(() => GM.self.gameState == GM.GameState.GAME);
    }

    /// <summary>Holds just long enough for the pipe's tip to reach the middle of the hole's water, 1.5 to 3.5 below it.</summary>
    protected static float Drill()
    {
        float seconds = ((2.24f - Tagged("Dig").transform.position.y) / 0.15f - 4) / 35;
        Do("hold " + seconds.ToString(CultureInfo.InvariantCulture));
        return seconds;
    }

    /// <summary>Drills and drinks the current hole until the character walks to the next.</summary>
    protected static void DrinkHole()
    {
        Drill();
        Until(() => Character.GetPlayerState() == Player.PlayerState.WALKING);
    }
}
