/*
 * Drives the game scene through menu buttons, the back key and simulated holds, and checks the
 * gift after a hole, the character store, muting, the rate and share prompts, panel states and the
 * scrolling background. GiftAfterAHole and Store are shared steps: the first plays until the menu
 * shows the gift, the second opens the store and runs one more command. Play supplies Start, Do,
 * Until and the object lookups.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    static MenuControl Menu => MenuControl.self;

    /// <summary>Drinks the first hole with the tank near its target; the gift box shows during the walk.</summary>
    int GiftAfterAHole(params string[] stored)
    {
        Start("game", stored);
        PlayGame();
        // Drops on the board before drinking; the difference afterwards is what this hole gave.
        int drops = Drops;
        DrinkHole();
        Until(() => GM.self.gameState == GM.GameState.MENU);
        Assert.True(Menu.GiftButton.activeInHierarchy && Menu.GiftTitle.activeInHierarchy);
        return drops - Drops;
    }

    [Fact]
    public void TheFirstGiftGivesALockedCharacterThenTheWalkGoesOn()
    {
        int drunk = GiftAfterAHole("tank=45");
        // The tank passed its target of 50, so 50 is taken off and the target becomes 100; with 8
        // drunk, 45 + 8 - 50 leaves 3.
        Assert.Equal(45 + drunk - 50, DB.GetCurrentTankLevel());
        Assert.Equal(100, DB.GetTankTarget());
        float x = Character.transform.position.x;
        // The character stands still while the gift waits to be opened.
        Do("wait 0.3");
        Assert.Equal(x, Character.transform.position.x);
        Do("button gift");
        Assert.False(Menu.GiftButton.activeInHierarchy || Menu.GiftTitle.activeInHierarchy);
        Assert.True(Menu.GiftParticle.isPlaying && Menu.GetComponents<AudioSource>()[2].isPlaying);
        // Two characters are now unlocked, the gift's among them.
        Assert.Equal(2, DB.CharsIndex().Length);
        Assert.Equal(1, Menu.GiftImage.transform.childCount);
        Until(() => GM.self.gameState == GM.GameState.GAME);
        Do("wait 0.1");
        // The shown prize is gone a moment after the game resumes, and the walk goes on.
        Assert.Equal(0, Menu.GiftImage.transform.childCount);
        Assert.False(Menu.GiftPanel.activeInHierarchy);
        Assert.True(Character.transform.position.x > x);
    }

    [Fact]
    public void AGiftWithNothingLockedGivesDrops()
    {
        // Characters 1 to 4 are all unlocked and the tank is 5 short of its target.
        GiftAfterAHole("tank=145", "target=150", "char1=1", "char2=1", "char3=1", "char4=1");
        int tank = DB.GetCurrentTankLevel();
        Do("button gift");
        // With nothing to unlock, the gift adds between 10 and 49 drops to the tank.
        Assert.InRange(DB.GetCurrentTankLevel() - tank, 10, 49);
        Assert.EndsWith(" Drops", Menu.GiftText.GetComponent<UnityEngine.UI.Text>().text);
        Until(() => GM.self.gameState == GM.GameState.GAME);
    }

    /// <summary>
    /// Opens the store, waits for its panel, then runs one command such as a scroll.
    /// </summary>
    void Store(string choice)
    {
        Do("button store");
        Until(() => Menu.StorePanel.activeInHierarchy);
        Do(choice);
    }

    [Fact]
    public void TheStoreSelectsUnlockedCharactersOrTheRandomOne()
    {
        Start("game", "char2=1");
        Store("scroll 1");
        // Character 1 is locked, so using it leaves the store open.
        Do("button use");
        Do("wait 0.5");
        Assert.True(Menu.StorePanel.activeInHierarchy);
        Do("scroll 2");
        Do("button use");
        Until(() => !Menu.StorePanel.activeInHierarchy && GM.self.menuState == GM.MenuState.MENU);
        Do("wait 0.3");
        Assert.Equal(2, DB.GetSelectedChar());
        // The spawned player is the clone of the selected character's prefab.
        Assert.Equal("Player2(Clone)", Tagged("Player").name);
        // Slot 5 is the random choice: the stored selection stays 5 while the spawned player is
        // one of the unlocked characters, 0 or 2.
        Store("scroll 5");
        Do("button use");
        Until(() => !Menu.StorePanel.activeInHierarchy);
        Do("wait 0.3");
        Assert.Equal(5, DB.GetSelectedChar());
        Assert.Contains(Tagged("Player").name, new[] { "Player0(Clone)", "Player2(Clone)" });
        Store("scroll 2");
        // Going back discards the scrolled slot and keeps the selection at 5.
        Do("button store_back");
        Until(() => !Menu.StorePanel.activeInHierarchy);
        Assert.Equal(5, DB.GetSelectedChar());
    }

    [Fact]
    public void MuteSilencesEverySoundAndIsKeptForTheNextStart()
    {
        Start("game");
        AudioSource[] menu = Menu.GetComponents<AudioSource>();
        // The menu music is the first AudioSource and loops.
        Assert.True(menu[0].isPlaying && menu[0].loop);
        Do("button mute");
        Assert.True(DB.IsMuted() && Menu.MuteImage.activeInHierarchy);
        Assert.False(menu[0].isPlaying);
        // A restart reads the stored mute flag, so the music stays off.
        Start("game");
        menu = Menu.GetComponents<AudioSource>();
        Assert.False(menu[0].isPlaying);
        Assert.True(Menu.MuteImage.activeInHierarchy);
        PlayGame();
        Assert.False(menu[1].isPlaying);
        // Holding the mouse through the host must leave GM's second AudioSource silent.
        Host.mouseHeld = true;
        Do("wait 0.2");
        Assert.False(GM.self.GetAudioSource(1).isPlaying);
        Host.mouseHeld = false;
        // Either outcome of the hold will do; what matters is that GM's first AudioSource stays
        // silent.
        Until(() => Character.GetPlayerState() == Player.PlayerState.DRINKING || GM.self.gameState == GM.GameState.GAMEOVER);
        Assert.False(GM.self.GetAudioSource(0).isPlaying);
        // Unmuting restores the looping menu music and clears the stored flag.
        Do("button mute");
        Assert.True(menu[0].isPlaying && menu[0].loop && !DB.IsMuted());
    }

    [Fact]
    public void MutedWalksAreSilent()
    {
        // muted=1 in the prefs file makes the game start muted.
        Start("game", "muted=1");
        PlayGame();
        DrinkHole();
        Do("wait 0.2");
        Assert.False(Character.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void PromptsShowOnTheThirdStartAndTheirButtonsRecordAndOpen()
    {
        // Stored counts of 2 make this the third start, so both prompts show within two seconds,
        // share last, which leaves the menu state at SHAREUS.
        Start("game", "rate=2", "share=2");
        string seen = Do("wait 2");
        Assert.Contains("show_rate,show_share", seen);
        Assert.Equal(GM.MenuState.SHAREUS, GM.self.menuState);
        // Showing a prompt uses it up, so neither can show again yet.
        Assert.False(DB.CanRate() || DB.CanShare());
        Do("button rateus");
        Do("button shareus");
        Do("button likeus");
        // Even with the counts set to 3 the prompts stay off, so the buttons marked them done.
        DB.SetRate(3);
        DB.SetShare(3);
        Assert.False(DB.CanRate() || DB.CanShare());
        string log = Log.ToString();
        // Splitting on the marker gives one more piece than its count: the three buttons opened
        // two links, and sharing went through an Android ACTION_SEND intent.
        Assert.Equal(2, log.Split("OpenURL http").Length - 1);
        Assert.Contains("currentActivity.startActivity(android.content.Intent { setAction(android.content.Intent.ACTION_SEND) setType(text/plain) putExtra(android.content.Intent.EXTRA_SUBJECT, ", log);
        Assert.Contains("putExtra(android.content.Intent.EXTRA_TEXT, ", log);
        Assert.Contains("hide_share", Do("button hideshareus"));
        Assert.Contains("hide_rate", Do("button hiderateus"));
        Assert.Equal(GM.MenuState.MENU, GM.self.menuState);
        // Closing both prompts returns to the menu, and no prompt comes back.
        Assert.DoesNotContain("show_rate", Do("wait 2"));
    }

    [Fact]
    public void PanelsSetTheMenuStateAndTheOptionOpensAndCloses()
    {
        Start("game");
        Assert.Contains("show_about", Do("button about"));
        Assert.Equal(GM.MenuState.ABOUT, GM.self.menuState);
        Assert.Contains("hide_about", Do("button hideabout"));
        Assert.Equal(GM.MenuState.MENU, GM.self.menuState);
        Assert.Contains("show_leader", Do("button score"));
        Assert.Contains("hide_leader", Do("button hideleader"));
        // The option button toggles between show and hide.
        Assert.Contains("show_option", Do("button option"));
        Do("wait 0.3");
        Assert.Contains("hide_option", Do("button option"));
        Do("wait 0.3");
        Assert.Contains("show_option", Do("button option"));
    }

    [Fact]
    public void TheBackKeyClosesWhatIsOpenAndTwiceOnTheMainMenuQuits()
    {
        Start("game");
        // Each panel opened from the menu is closed by the back key and leaves both states at
        // MENU.
        foreach (var (button, closing) in new[] { ("tut", "hide_tuts"), ("about", "hide_about"), ("store", "hide_store") })
        {
            Do("button " + button);
            Do("wait 0.6");
            Assert.Contains(closing, Do("escape"));
            Do("wait 0.6");
            Assert.Equal(GM.MenuState.MENU, GM.self.menuState);
            Assert.Equal(GM.GameState.MENU, GM.self.gameState);
        }
        PlayGame();
        Do("hold 0.04");
        Until(() => GM.self.gameState == GM.GameState.GAMEOVER);
        // On the game-over screen the back key hides it and returns to the menu.
        Assert.Contains("hide_gameover", Do("escape"));
        Until(() => GM.self.gameState == GM.GameState.MENU);
        Do("escape");
        Do("wait 0.6");
        Do("escape");
        // Host.quit is still false after the second press on the menu and set by the third.
        Assert.False(Host.quit);
        Do("escape");
        Assert.True(Host.quit);
        // A prompt that is showing is closed first by the back key, checked once for each prompt.
        Start("game", "rate=2");
        Do("wait 2");
        Assert.Contains("hide_rate", Do("escape"));
        Start("game", "share=2");
        Do("wait 2");
        Assert.Contains("hide_share", Do("escape"));
    }

    [Fact]
    public void TheBackgroundMovesWithTheRun()
    {
        Start("game");
        PlayGame();
        DrinkHole();
        // Right after the hole is drunk, the newest drop board's particles are still stopped; they
        // play once the character is idle.
        Assert.True(GameObject.FindGameObjectsWithTag("DropBoard").Last().GetComponentInChildren<ParticleSystem>() is { isPlaying: false });
        Until(() => Character.GetPlayerState() == Player.PlayerState.IDLE);
        Do("wait 0.3");
        GameObject board = GameObject.FindGameObjectsWithTag("DropBoard").Last();
        Assert.True(board.GetComponentInChildren<ParticleSystem>().isPlaying);
        // The board draws on the Board sorting layer at order 5.
        Assert.Equal("Board", board.GetComponentInChildren<MeshRenderer>().sortingLayerName);
        Assert.Equal(5, board.GetComponentInChildren<MeshRenderer>().sortingOrder);

        float x = Character.transform.position.x;
        Transform clouds = Named("Clouds").transform;
        // Every cloud lies from 20 behind to 25 ahead of the character, and the last one is at
        // least 19 ahead.
        Assert.All(Enumerable.Range(0, clouds.childCount), i => Assert.InRange(clouds.GetChild(i).position.x, x - 20, x + 25));
        Assert.InRange(clouds.GetChild(clouds.childCount - 1).position.x, x + 19, x + 25);
        float even = clouds.GetChild(0).position.x, odd = clouds.GetChild(1).position.x;
        Do("wait 0.02");
        // In 0.02 s the even clouds move at -0.6 per second, giving -0.012, and the odd ones at -1
        // per second, giving -0.02, to four places.
        Assert.Equal(-0.6f * 0.02f, clouds.GetChild(0).position.x - even, 4);
        Assert.Equal(-0.02f, clouds.GetChild(1).position.x - odd, 4);

        float camera = Camera.main.transform.position.x;
        Transform still = Named("Layer0").transform, half = Named("Layer1").transform;
        // Layer0 stays at 0 while Layer1 follows at half the camera's x, within 0.5.
        Assert.Equal(0, still.position.x, 3);
        Assert.InRange(half.position.x, camera / 2 - 0.5f, camera / 2 + 0.5f);
        foreach (Transform layer in new[] { still, half })
        {
            // For each layer, the last child is at least 1 ahead of the camera (10 - 6 - 3) and no
            // child is more than 31 behind it.
            Assert.True(layer.GetChild(layer.childCount - 1).position.x - camera >= 10 - 6 - 3);
            Assert.All(Enumerable.Range(0, layer.childCount), i => Assert.True(layer.GetChild(i).position.x + 6 + 25 >= camera));
        }
        // The fan has turned.
        Assert.True(Named("Fan").transform.eulerAngles.z > 0);
    }
}
