/*
 * Plays the game scene end to end: the splash leading into the menu, a run of three drunk holes, a
 * dry hole with its replay and menu choices, and the tutorial that drills by itself. Progress is
 * read from DB, from the Debug.Log lines kept in Log, and from the status lines that Do returns.
 */
using UnityEngine;
using Xunit;

public class RunTests : Play
{
    [Fact]
    public void TheSplashSlideFollowsTheLoadThenTheMenuShows()
    {
        // Stored digs show as level=4 on the menu's status line.
        PlayerPrefs.SetInt("digs", 4);
        Session.Start("splash");
        // The slide goes from -380 to 380 over 0.08 s, then the game scene's menu is up.
        Assert.Equal("splash slide=-380.00 clips=", Do("wait 0.02"));
        Assert.Equal("splash slide=380.00 clips=", Do("wait 0.08"));
        Assert.StartsWith("game MENU menu=MENU level=4 gift=Next Gift 0/50 tank=0%", Do("wait 0.02"));
        Assert.True(MenuControl.self.GetComponents<AudioSource>()[0].isPlaying);
    }

    [Fact]
    public void ARunDrinksHoleAfterHole()
    {
        Start("game");
        PlayGame();
        Assert.Contains("Ads: banner requested", Log.ToString());
        int drops = Drops;
        GameObject first = Tagged("Dig");
        float held = Drill();
        // The pipe grows 35 per second of hold from length 4, as Drill assumes; for a hole at y
        // -1, Drill holds (21.6 - 4) / 35, about 0.503 s, giving a length of about 21.6.
        Assert.InRange(Pipe.Pipe.transform.localScale.y, 4 + 35 * held - 1, 4 + 35 * held + 1);
        Assert.True(Pipe.transform.childCount > 4);
        Until(() => Character.GetPlayerState() == Player.PlayerState.DRINKING);
        string seen = Until(() => DB.GetBestDigs() == 1);
        Assert.InRange(Drops, 0, drops - 1);
        // Every drop that left the board went into the tank.
        Assert.Equal(drops - Drops, DB.GetCurrentTankLevel());
        Assert.Contains("zoom", seen);
        Assert.Equal("DigOld", first.tag);
        // The next hole sits at x 12.8, and the character stops 0.85 before it.
        Assert.Equal(12.8f, Tagged("Dig").transform.position.x, 3);
        Until(() => Character.GetPlayerState() == Player.PlayerState.IDLE);
        Assert.Equal(12.8f - 0.85f, Character.transform.position.x, 3);
        for (int level = 2; level <= 3; level++)
        {
            Assert.Equal(PipeMaker.PipeState.READY, Pipe.GetState());
            DrinkHole();
            Assert.Equal(level, DB.GetBestDigs());
            Until(() => Character.GetPlayerState() == Player.PlayerState.IDLE);
        }
    }

    [Fact]
    public void ADryHoleEndsTheRunThenReplayOrMenu()
    {
        Start("game");
        PlayGame();
        AudioSource music = MenuControl.self.GetComponents<AudioSource>()[0];
        // A 0.04 s hold ends the run on a dry hole.
        Do("hold 0.04");
        Assert.Contains("show_gameover", Until(() => GM.self.gameState == GM.GameState.GAMEOVER));
        Assert.Equal(Player.PlayerState.SAD, Character.GetPlayerState());
        // Game over drops the menu music's pitch to 0.8; a replay restores it to 1 and the level
        // count to 0.
        Assert.Equal(0.8f, music.pitch);
        Assert.Contains("rewarded video", Log.ToString());
        Do("button replay");
        Until(() => GM.self.gameState == GM.GameState.GAME);
        Assert.Equal(1, music.pitch);
        Assert.Equal("0", GM.self.LevelText.text);
        Do("hold 0.04");
        Until(() => GM.self.gameState == GM.GameState.GAMEOVER);
        Do("button menu");
        Until(() => GM.self.gameState == GM.GameState.MENU);
        Assert.Contains("Ads: banner destroyed", Log.ToString());
    }

    [Fact]
    public void TheTutorialDrillsByItselfAndChangesNoScore()
    {
        Start("game");
        Do("button tut");
        Until(() => GM.self.gameState == GM.GameState.TUTORIAL && Pipe.GetState() == PipeMaker.PipeState.DRILLING);
        // The tutorial drills its own pipe to length 20 into a hole at y -0.8.
        Assert.Equal(20, Pipe.Pipe.transform.localScale.y);
        GameObject hole = Tagged("Dig");
        Assert.Equal(-0.8f, hole.transform.position.y, 3);
        Until(() => GM.self.LevelText.text == "2", 20);
        Assert.True(hole.GetComponentInChildren<SpriteRenderer>().material.GetFloat("_Height") < 1);
        // Two tutorial holes later, neither the tank nor the best digs has changed.
        Assert.Equal(0, DB.GetCurrentTankLevel());
        Assert.Equal(0, DB.GetBestDigs());
        Do("button gotit");
        Until(() => GM.self.gameState == GM.GameState.MENU);
    }
}
