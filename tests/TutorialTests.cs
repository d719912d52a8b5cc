/*
 * Tests for the tutorial that a player who has not seen it gets on their first level pick. Hand
 * waits until the dump describes the hint hand over a column, and WinTutorial pairs each wait with
 * the matching swipe command, then waits for the win title. The tests check the opening board and
 * the falling pieces, that swipes the hand does not show are ignored, and that Continue after the
 * win plays the level that was picked.
 */
using Xunit;
using static Harness;

public class TutorialTests
{
    // Waits for the hand over the slot, playing that swipe.
    static void Hand(int handSlot, string swipe)
    {
        Until(() => Show().Contains("tutorial hand over column " + handSlot + " swiping " + swipe));
    }

    // Makes each swipe that the hand shows, where it shows it.
    static void WinTutorial()
    {
        // Each step waits for its hint before swiping, because a swipe counts only when it matches
        // what the hand shows at that moment.
        foreach ((int slot, string swipe) in new[] { (0, "right"), (2, "right"), (0, "down"), (0, "right"), (1, "left"), (0, "right") })
        {
            Hand(slot, swipe);
            Run("swipe " + swipe + " " + slot);
        }
        Until(() => Show().Contains("text Title: YOU WIN!"));
    }

    [Fact]
    public void ANewPlayersFirstPickOpensTheTutorial()
    {
        string folder = Start(seenTutorial: false);
        Run("click Level1-0");
        Assert.True(DataManager.Instance.IsTutorial);
        Assert.Equal(0, DataManager.Instance.TutorialSavedTier);
        Assert.Equal(1, DataManager.Instance.TutorialSavedSpeed);
        Assert.Contains("dialog TutorialHelpDialog", Show());
        // Top symbol of each of the four columns; the same values are checked again after ignored
        // swipes.
        Assert.Equal(new[] { 1, 4, 2, 1 }, new[] { Top(0), Top(1), Top(2), Top(3) });
        Assert.Equal((1, 1), (Falling()[0].SymbolIndex, Falling()[0].Col));
        Assert.Equal((2, 3), (Falling()[1].SymbolIndex, Falling()[1].Col));
        // The board stays still while the help dialog is open and starts moving once HelpOk closes
        // it.
        Assert.True(Still());
        Run("click HelpOk", "frames 20");
        Assert.DoesNotContain("dialog", Show());
        Assert.False(Still());
        // Relaunching from the folder and reading the save shows that merely opening the tutorial
        // already marks it as seen.
        Restart(folder);
        DataManager.Instance.Initialize();
        Assert.True(DataManager.Instance.PlayerData.HasSeenTutorial);
    }

    [Fact]
    public void OnlyTheExpectedSwipesCountAndTheyWinTheTutorial()
    {
        Start(seenTutorial: false);
        Run("click Level1-0", "click HelpOk");
        Hand(0, "right");
        // Both swipes are on column 1 while the hand is over column 0, so neither counts and the
        // board is unchanged.
        Run("swipe left 1", "swipe right 1");
        Assert.True(Still());
        Assert.Equal(new[] { 1, 4, 2, 1 }, new[] { Top(0), Top(1), Top(2), Top(3) });
        WinTutorial();
        // Winning the tutorial shows no interstitial ad.
        Assert.DoesNotContain("interstitial shown", Log.ToString());
    }

    [Fact]
    public void TheTutorialsEndPlaysThePickedLevel()
    {
        Start(seenTutorial: false);
        Run("click Level1-0", "click HelpOk");
        WinTutorial();
        string screen = Show();
        Assert.DoesNotContain("ScoreLabel", screen);
        Assert.DoesNotContain("FinalScore", screen);
        Assert.DoesNotContain("Share", screen);
        Assert.Contains("text TutorialComplete", screen);
        Assert.Contains("text ContinueText: Play", screen);
        Run("click Continue");
        Assert.False(DataManager.Instance.IsTutorial);
        // Continue lands on episode 1, level 0, the Level1-0 picked at the start, and the tutorial
        // mode is off.
        Assert.Equal((1, 0), (DataManager.Instance.CurrentEpisodeData.Id, DataManager.Instance.CurrentLevelData.Id));
        Assert.Contains("text Speed: 040", Show());
        // Picking another level afterwards does not bring the tutorial back.
        Run("click Pause", "click Quit", "click Level2-0");
        Assert.False(DataManager.Instance.IsTutorial);
        Assert.Contains("text Speed: 065", Show());
    }
}
