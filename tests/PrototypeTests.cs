/*
 * Runs the prototype scene through two holes: a full drill, drink and walk cycle that moves the
 * next level and the pipe along, then a hole drilled too briefly, whose failure puts the player,
 * level and pipe back at the start.
 */
using UnityEngine;
using Xunit;

public class PrototypeTests : Play
{
    [Fact]
    public void ThePrototypeDrinksWalksOnAndReloadsOnADryHole()
    {
        Start("prototype");
        GameObject level = Tagged("Level"), water = Tagged("Water");
        Transform surface = water.transform.GetChild(0);
        float top = surface.position.y;
        Do("hold 0.5");
        Until(() => Pipe.GetState() == PipeMaker.PipeState.DRILLED);
        Until(() => Pipe.WaterParticle.isPlaying);
        // While the player drinks, the water surface drops and the material's _Height falls below
        // 1.
        Assert.True(surface.position.y < top && water.GetComponent<SpriteRenderer>().material.GetFloat("_Height") < 1);
        Until(() => level.tag == "DoneLevel");
        Assert.False(Pipe.ParticlePlaying());
        // The next level is placed at 9.96, where the player then stops.
        Assert.Equal(9.96f, Tagged("Level").transform.position.x, 3);
        Until(() => Log.ToString().Contains("walking done"));
        Assert.Equal(9.96f, GameManager.self.Player.transform.position.x, 3);
        Assert.True(Camera.main.transform.position.x >= 9.96f);
        Do("wait 0.02");
        // A frame later the drunk level is destroyed, and the stub's == treats it as null.
        Assert.True(level == null);
        Assert.Equal(4, Pipe.Pipe.transform.localScale.y);
        Assert.Single(GameObject.FindGameObjectsWithTag("PipeRing"));
        Assert.Equal(PipeMaker.PipeState.READY, Pipe.GetState());
        // The pipe is reset to length 4 with one ring, one unit past the player at height 0.2.
        Assert.Equal(10.96f, Pipe.transform.position.x, 3);
        Assert.Equal(0.2f, Pipe.transform.position.y, 3);

        Do("hold 0.5");
        Until(() => GameObject.FindGameObjectWithTag("DoneLevel") != null);
        Until(() => Pipe.GetState() == PipeMaker.PipeState.READY);
        // A 0.04 s hold, the same hold that ends a run on a dry hole in the run tests, fails the
        // level.
        Do("hold 0.04");
        Until(() => Log.ToString().Contains("level failed"));
        Do("wait 0.02");
        Assert.Equal(0, GameManager.self.Player.transform.position.x);
        Assert.Equal(0, Tagged("Level").transform.position.x);
        Assert.Equal(new[] { 1f, 0.2f }, new[] { Pipe.transform.position.x, Pipe.transform.position.y });
    }
}
