// The host's part, not the engine's: the scenes in build order, built in code with only the objects,
// components, fields, tags, layers, prefabs and clips that the scripts look up. No art: sprites are
// plain sizes, texts plain strings.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene from code at load time; the order of registration fixes the scene indexes that
/// Session.Status and Application.loadedLevel rely on.
/// </summary>
public static class Scenes
{
    /// <summary>The engine's Water layer.</summary>
    const int WaterLayer = 4;

    /// <summary>
    /// Kept static so Session.Status can read the slide's position; each build of the splash scene
    /// replaces it.
    /// </summary>
    public static GameObject Slide;

    public static void Register()
    {
        // Changing this order changes every scene index, and Session.Status's checks for 0 and 2
        // with it.
        Host.AddScene("splash", BuildSplash);
        Host.AddScene("game", BuildGame);
        Host.AddScene("prototype", BuildPrototype);
    }

    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", params Type[] types)
    {
        // The component types are added when the object is made; a null parent leaves it at the
        // root.
        var g = new GameObject(name, types) { tag = tag };
        g.transform.SetParent(parent?.transform);
        return g;
    }

    static GameObject Hidden(GameObject g)
    {
        // Hiding during the build means LoadScene's AwakeTree, which skips inactive objects, sends
        // this tree no Awake at load.
        g.SetActive(false);
        return g;
    }

    static void BuildSplash()
    {
        Slide = Make("Slide", null, "Untagged", typeof(RectTransform), typeof(Image));
        // The Splash script and Session.Status both use this one Slide object.
        Make("Splash", null, "Untagged", typeof(Splash)).GetComponent<Splash>().Slide = Slide;
    }

    static void BuildGame()
    {
        Make("Main Camera", null, "MainCamera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        Make("Game", null, "Game");
        var gm = Make("GM", null, "Untagged", typeof(GM), typeof(AudioSource), typeof(AudioSource)).GetComponent<GM>();
        gm.SceneLayer = Make("SceneLayer");
        gm.DigLayer = Make("DigLayer");
        // Five player templates; only their clones live in the scene, and a clone keeps the
        // template's position of x -0.85.
        gm.Players = new GameObject[5];
        for (int i = 0; i < gm.Players.Length; i++)
        {
            gm.Players[i] = Host.Prefab(Make("Player" + i, null, "Player", typeof(Player), typeof(Animator), typeof(AudioSource)));
            gm.Players[i].transform.position = new Vector3(-0.85f, 0, 0);
        }
        // Four dig templates, which differ only in how many water drops they hold: 10, 15, 20 and
        // 12.
        gm.Digs = new[] { Dig(10), Dig(15), Dig(20), Dig(12) };
        gm.Scenes = new[] { Host.Prefab(Make("Hills", null, "Scene")), Host.Prefab(Make("Farm", null, "Scene")) };
        // The fan sits inside the Farm template, so each Farm clone carries its own fan.
        Make("Fan", gm.Scenes[1], "Untagged", typeof(FanRotator));
        gm.Pipe = Host.Prefab(Pipe());

        gm.DropBoard = Host.Prefab(Make("DropBoard", null, "DropBoard", typeof(Animator), typeof(DropBoardEffect)));
        // Board then Text is the child path Session.Status reads the drop count from.
        var text = Make("Text", Make("Board", gm.DropBoard), "Untagged", typeof(TextMesh), typeof(MeshRenderer), typeof(DropText)).GetComponent<DropText>();
        text.SortingLayer = "Board";
        text.OrderInLayer = 5;
        gm.DropBoard.GetComponent<DropBoardEffect>().particle = Particle("Effect", gm.DropBoard);
        // When the 0.25 s clip ends, PlayEffect is sent to every script on the board.
        gm.DropBoard.GetComponent<Animator>().AddClip("show_dropboard", 0.25f, new[] { "PlayEffect" });

        gm.MyCanvas = Make("MyCanvas", null, "Untagged", typeof(Animation));
        // The zoom clip sends nothing when it ends; it only runs for 0.5 s.
        gm.MyCanvas.GetComponent<Animation>().AddClip("zoom", 0.5f, new string[0]);
        gm.GiftStatusText = Make("GiftStatusText", gm.MyCanvas, "Untagged", typeof(Text)).GetComponent<Text>();
        gm.TankPerText = Make("TankPerText", gm.MyCanvas, "Untagged", typeof(Text)).GetComponent<Text>();
        gm.LevelText = Make("LevelText", gm.MyCanvas, "Untagged", typeof(Text)).GetComponent<Text>();
        Make("WaterTank", gm.MyCanvas, "WaterTank", typeof(RectTransform));

        var menu = Make("Menu", null, "Untagged", typeof(MenuControl), typeof(AnimationEvents), typeof(Animation),
            typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
        var mc = menu.GetComponent<MenuControl>();
        mc.Players = gm.Players;
        mc.MainMenuPanel = Make("MainMenuPanel", menu);
        mc.MuteImage = Make("MuteImage", mc.MainMenuPanel);
        mc.TutPanel = Make("TutPanel", menu);
        // Game over, store and gift panels start hidden; the clips that show them turn them on
        // again.
        mc.GameOverPanel = Hidden(Make("GameOverPanel", menu));
        mc.StorePanel = Hidden(Make("StorePanel", menu));
        var list = Make("Scroller", mc.StorePanel, "Untagged", typeof(Scroller));
        // The loop runs one past the players, giving Character0 to Character4 at x 0 to 12 and
        // then Random at x 15, the last child, which Scroller.Select always lets be picked.
        for (int i = 0; i <= gm.Players.Length; i++)
            Make(i < gm.Players.Length ? "Character" + i : "Random", list).transform.localPosition = new Vector3(3 * i, 0, 0);
        mc.AboutPanel = Make("AboutPanel", menu);
        mc.TankPanel = Make("TankPanel", menu);
        mc.GiftPanel = Hidden(Make("GiftPanel", menu));
        mc.GiftButton = Make("GiftButton", mc.GiftPanel);
        mc.GiftTitle = Make("GiftTitle", mc.GiftPanel);
        mc.GiftImage = Make("GiftImage", mc.GiftPanel);
        mc.GiftText = Make("GiftText", mc.GiftPanel, "Untagged", typeof(Text));
        mc.GiftParticle = Particle("GiftParticle", mc.GiftPanel);

        var clips = menu.GetComponent<Animation>();
        // Every menu clip runs 0.25 s; a null message means nothing is sent at the end, and the
        // listed objects are turned on as soon as the clip plays.
        void Clip(string name, string message, params GameObject[] turnsOn) =>
            clips.AddClip(name, 0.25f, message == null ? new string[0] : new[] { message }, turnsOn);
        Clip("hide_menu", "MenuHided");
        Clip("hide_store", "MenuHided");
        Clip("show_menu", "MenuShown", mc.MainMenuPanel);
        Clip("hide_tuts", "TutsHided");
        Clip("show_tuts", "TutsShown");
        Clip("hide_gameover", "GameOverHided");
        Clip("show_gameover", "GameOverShown", mc.GameOverPanel);
        Clip("hide_black", "BlackHided");
        // The store clip only turns the store panel on and sends nothing when it ends.
        Clip("show_store", null, mc.StorePanel);
        Clip("show_gift", null, mc.GiftPanel, mc.GiftButton, mc.GiftTitle);
        Clip("show_giftimage", "GiftBoxHided", mc.GiftImage);
        Clip("show_gifttext", "GiftBoxHided", mc.GiftText);
        // These clips are registered so Play finds a length; they send nothing and turn nothing
        // on.
        foreach (var name in new[] { "show_about", "hide_about", "show_leader", "hide_leader", "show_rate", "hide_rate", "show_share", "hide_share" })
            Clip(name, null);

        var option = Make("OptionPanel", null, "OptionPanel", typeof(RectTransform), typeof(Animation), typeof(OptionTurn));
        // The panel starts turned 180 degrees, as OptionTurn.Hidden leaves it, until show_option
        // ends.
        option.transform.eulerAngles = new Vector3(0, 0, 180);
        option.GetComponent<Animation>().AddClip("show_option", 0.25f, new[] { "Shown" });
        option.GetComponent<Animation>().AddClip("hide_option", 0.25f, new[] { "Hidden" });

        var clouds = Make("Clouds", null, "Untagged", typeof(CloudManager)).GetComponent<CloudManager>();
        clouds.Top = 4;
        clouds.Bottom = 2;
        clouds.Clouds = new[] { Host.Prefab(Make("Cloud")), Host.Prefab(Make("BigCloud")) };
        // Two scenery layers, each with a First child and its own template, identical except that
        // Follow is 0 and 50.
        for (int i = 0; i < 2; i++)
        {
            var layer = Make("Layer" + i, null, "Untagged", typeof(SceneBuilder));
            Make("First", layer);
            var builder = layer.GetComponent<SceneBuilder>();
            builder.LayerObject = Host.Prefab(Make("LayerObject" + i));
            builder.Width = 6;
            builder.MaxGap = 3;
            builder.Follow = 50 * i;
        }
    }

    /// <summary>
    /// The older level loop. It has no GM, so an inactive GM in state GAME stands as GM.self, for
    /// PipeMaker reads the game state there.
    /// </summary>
    static void BuildPrototype()
    {
        Make("Main Camera", null, "MainCamera", typeof(Camera)).transform.position = new Vector3(0, 2.3f, -10);
        // Hidden, so the host gives this GM no Awake, Start or Update; its state is set by hand
        // and stays GAME.
        GM.self = Hidden(Make("GM")).AddComponent<GM>();
        GM.self.gameState = GM.GameState.GAME;
        var manager = Make("GameManager", null, "Untagged", typeof(GameManager)).GetComponent<GameManager>();
        manager.Player = Make("Player", null, "Player", typeof(PlayerControl), typeof(Animator));
        manager.Pipe = Pipe();
        manager.Pipe.transform.position = new Vector3(1, 0.2f, 0);
        // The first level is built live into the scene; a second is made the template in Levels.
        Level();
        manager.Levels = new[] { Host.Prefab(Level()) };
    }

    static GameObject Dig(int drops)
    {
        var dig = Make("Dig", null, "Dig");
        var water = Make("Water", dig, "Untagged", typeof(Water), typeof(SpriteRenderer));
        water.GetComponent<Water>().WaterDrops = drops;
        // The mask holds only the water layer, so OverlapCircle finds only Area boxes.
        water.GetComponent<Water>().WaterLayer = 1 << WaterLayer;
        Pool(water);
        // The Bubble gets its own material, as each renderer does, so setting _Height here touches
        // no other object.
        Make("Bubble", water, "Untagged", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().material.SetFloat("_Height", 1);
        return Host.Prefab(dig);
    }

    static GameObject Level()
    {
        var level = Make("Level", null, "Level");
        var water = Make("Water", level, "Water", typeof(WaterEffect), typeof(SpriteRenderer));
        water.transform.localPosition = new Vector3(1, -1, 0);
        water.GetComponent<WaterEffect>().WaterLayer = 1 << WaterLayer;
        Pool(water);
        return level;
    }

    /// <summary>
    /// A full water sprite 2 deep, and its child 0, Area: a box on the water layer whose top is the
    /// surface, 1.5 below the water object.
    /// </summary>
    static void Pool(GameObject water)
    {
        var sprite = water.GetComponent<SpriteRenderer>();
        sprite.sprite = new Sprite { bounds = new Bounds { size = new Vector3(1, 2, 0) } };
        sprite.material.SetFloat("_Height", 1);
        var area = Make("Area", water, "Untagged", typeof(BoxCollider2D));
        area.layer = WaterLayer;
        area.transform.localPosition = new Vector3(0, -1.5f, 0);
        // With the water at y 0, the Area sits at -1.5 and the box centre at -2.5; its height of 2
        // spans -3.5 to -1.5, which puts the top at the surface.
        area.GetComponent<BoxCollider2D>().offset = new Vector2(0, -1);
        area.GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
    }

    static GameObject Pipe()
    {
        var pipe = Make("Pipe", null, "Pipe", typeof(PipeMaker));
        var maker = pipe.GetComponent<PipeMaker>();
        maker.Pipe = Make("Pipe", pipe, "Untagged", typeof(SpriteRenderer));
        // The pipe body is stretched to 4 units tall.
        maker.Pipe.transform.localScale = new Vector3(1, 4, 1);
        maker.PipeTop = Make("PipeTop", pipe, "Untagged", typeof(SpriteRenderer));
        maker.PipeBottom = Make("PipeBottom", pipe, "Untagged", typeof(SpriteRenderer));
        maker.WaterParticle = Particle("WaterParticle", pipe);
        // The ring template is made at the root, not inside the pipe, so PipeRing clones stand
        // apart from the pipe.
        maker.PipeRing = Host.Prefab(Make("PipeRing", null, "PipeRing", typeof(SpriteRenderer)));
        return pipe;
    }

    static ParticleSystem Particle(string name, GameObject parent)
    {
        var particle = Make(name, parent, "Untagged", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Without looping, the system stops on its own after its duration: 1 s by default, which
        // is 50 frames.
        particle.loop = false;
        return particle;
    }
}

/// <summary>What the option panel's clips do to it: showing turns it upright, hiding back to 180.</summary>
public class OptionTurn : MonoBehaviour
{
    /// <summary>
    /// The engine calls these private methods by name when a clip ends, as Host.Send also finds
    /// non-public methods.
    /// </summary>
    void Shown() => transform.eulerAngles = new Vector3(0, 0, 0);
    void Hidden() => transform.eulerAngles = new Vector3(0, 0, 180);
}
