// The host's part, not the engine's: starts at scene 0 (or the prototype), turns each typed line into
// input and frames, and after each command prints one status line of what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Session holds no state of its own: Start resets the host and loads a scene, and each Do turns
/// one typed command into host input and frames, then reports what the scene shows.
/// </summary>
public static class Session
{
    public static void Start(string scene)
    {
        Host.Reset();
        Scenes.Register();
        // SceneIndex gives -1 for an unknown or null name, so a missing or mistyped argument falls
        // back to index 0, the splash scene, because of Math.Max.
        Host.LoadScene(Math.Max(0, Host.SceneIndex(scene)));
    }

    /// <summary>wait S, hold S, button NAME, escape, scroll N; gives the status line.</summary>
    public static string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing or unparsable number leaves n at 0, so a bare "wait" runs no frames; "wait 1"
        // runs 1 / 0.02 = 50 frames.
        float.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float n);
        switch (words.FirstOrDefault())
        {
            case "wait":
                Run(n);
                break;
            case "hold":
                // The first frame run with the button held sees the change, so GetMouseButtonDown
                // is true for exactly that frame.
                Host.mouseHeld = true;
                Run(n);
                Host.mouseHeld = false;
                // One more frame after letting go is needed so Input.Next reports
                // GetMouseButtonUp.
                Run(Time.deltaTime);
                break;
            case "button":
                // No frame runs here, so clips this press starts only advance on a later wait.
                MenuControl.self.ButtonPressed(words[1]);
                break;
            case "escape":
                // The release takes effect in the next frame's Input.Next, so GetKeyUp is true
                // during that single frame.
                Input.Release(KeyCode.Escape);
                Run(Time.deltaTime);
                break;
            case "scroll":
                Transform list = MenuControl.self.StorePanel.transform.GetChild(0);
                // Shifting the list by minus item N's local x brings item N to the StorePanel's x,
                // the centre Scroller.Select measures from; items sit 3 apart, so "scroll 2" sets
                // the list x to -6.
                list.localPosition = new Vector3(-list.GetChild((int)n).localPosition.x, 0, 0);
                break;
            default:
                return "commands: wait S, hold S, button NAME, escape, scroll N";
        }
        return Status();
    }

    static void Run(float seconds)
    {
        // The frame count is rounded from seconds over deltaTime, so 0.5 s gives 25 frames; the
        // loop stops early once the game quits.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Host.quit; i++) Host.Frame();
    }

    static string Status()
    {
        string clips = " clips=" + string.Join(",", Host.clips);
        // Clearing after reading means each status line shows only the clips started during its
        // own command.
        Host.clips.Clear();
        // Scene indexes follow the order in Scenes.Register: 0 splash, 2 prototype, and anything
        // else is the game scene.
        if (Application.loadedLevel == 0)
            return "splash slide=" + F(Scenes.Slide.GetComponent<RectTransform>().anchoredPosition.x) + clips;
        GameObject pipe = GameObject.FindGameObjectWithTag("Pipe");
        if (Application.loadedLevel == 2)
            return "prototype " + GameManager.self.GetGameState() + " player=" + F(GameManager.self.Player.transform.position.x)
                + " pipe=" + pipe.GetComponent<PipeMaker>().GetState() + " level=" + F(GameObject.FindGameObjectWithTag("Level").transform.position.x) + clips;
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // The board's text sits two children down, at DropBoard, then Board, then Text, as Scenes
        // builds it; with no board present, the field prints empty.
        GameObject board = GameObject.FindGameObjectsWithTag("DropBoard").LastOrDefault();
        return "game " + GM.self.gameState + " menu=" + GM.self.menuState + " level=" + GM.self.LevelText.text
            + " gift=" + GM.self.GiftStatusText.text?.Replace("\n", " ") + " tank=" + GM.self.TankPerText.text
            + " drops=" + board?.transform.GetChild(0).GetChild(0).GetComponent<TextMesh>().text
            + " player=" + F(player.transform.position.x) + " " + player.GetComponent<Player>().GetPlayerState()
            + " pipe=" + pipe?.GetComponent<PipeMaker>().GetState() + " hole=" + F(GameObject.FindGameObjectWithTag("Dig").transform.position.y) + clips;
    }

    /// <summary>
    /// Prints two decimals with a dot whatever the machine's culture, so -0.85f prints as -0.85.
    /// </summary>
    static string F(float f) => f.ToString("0.00", CultureInfo.InvariantCulture);
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The scene name is the first argument; with none, the splash scene loads.
        Session.Start(args.FirstOrDefault());
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) Console.WriteLine(Session.Do(line));
    }
}
