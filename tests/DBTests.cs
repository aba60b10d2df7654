/*
 * Checks the DB store without a scene: values kept across a reload of the prefs file, the best-dig
 * maximum and the adding tank, the order of unlocked characters, and when the rate and share
 * prompts may show. Each test gets its own prefs file and seed from Play.
 */
using UnityEngine;
using Xunit;

public class DBTests : Play
{
    [Fact]
    public void StoredValuesSurviveANewStart()
    {
        DB.SetCurrentTankLevel(30);
        DB.SetMuted(true);
        DB.SetSelectedChar(2);
        // Assigning the same path, as Play.Start does before a scene, stands for the new start.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Assert.Equal(30, DB.GetCurrentTankLevel());
        Assert.True(DB.IsMuted());
        Assert.Equal(2, DB.GetSelectedChar());
    }

    [Fact]
    public void BestDigsKeepsTheHighestAndTheTankAdds()
    {
        DB.AddDigs(3);
        DB.AddDigs(1);
        Assert.Equal(3, DB.GetBestDigs());
        DB.AddCurrentTankLevel(4);
        DB.AddCurrentTankLevel(5);
        Assert.Equal(9, DB.GetCurrentTankLevel());
        Assert.Equal(50, DB.GetTankTarget());
    }

    [Fact]
    public void UnlockedCharactersAreListedInOrder()
    {
        DB.SetChars(5);
        DB.Unlock(3);
        DB.Unlock(0);
        Assert.True(DB.IsLocked(1));
        Assert.False(DB.IsLocked(3));
        // Indexes come back ascending, not in unlock order, though 3 was unlocked before 0.
        Assert.Equal(new[] { 0, 3 }, DB.CharsIndex());
    }

    [Fact]
    public void PromptsComeAfterThreeStartsAgainAfterTheResetAndNeverOnceDone()
    {
        void Starts(int count)
        {
            for (int i = 0; i < count; i++) DB.AppStarts();
        }
        Starts(2);
        Assert.False(DB.CanRate() || DB.CanShare());
        Starts(1);
        Assert.True(DB.CanRate() && DB.CanShare());
        // Setting the counts back to 0 restarts the wait, so three more starts are needed.
        DB.SetRate(0);
        DB.SetShare(0);
        Starts(2);
        Assert.False(DB.CanRate() || DB.CanShare());
        Starts(1);
        Assert.True(DB.CanRate() && DB.CanShare());
        DB.SetRatable(1);
        DB.SetShareable(1);
        Starts(3);
        Assert.False(DB.CanRate() || DB.CanShare());
    }
}
