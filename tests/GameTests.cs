/*
 * Each test plays the game through the harness. It starts a fresh program on the map, where Start
 * resets all static state, and opens a level with click commands. It then uses Put to set the
 * falling pair's symbols, slots and heights, lets the pair land with Drop, a swipe or stepped
 * frames, and checks the piles, the score, the Show text and the logged service calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class GameTests
{
    [Fact]
    public void TheStartLoadsTheMapSetsUpTheDataAndLoadsAds()
    {
        Start();
        Assert.NotNull(Find<MapController>());
        Assert.True(DataManager.Instance.Initialized);
        Assert.Contains("[Ads] banner and interstitial loaded", Log.ToString());
    }

    [Fact]
    public void AMapButtonPlaysATierLevelWithItsRowsAndFallingPairs()
    {
        Start();
        // Level 0-2 is locked for a new player, so the first click opens no game, and the same
        // click works once the level is unlocked.
        Run("click Level0-2");
        Assert.Null(Find<GameController>());
        Level(0, 2).IsLocked = false;
        Run("click Level0-2");
        for (int slot = 0; slot < 4; slot++)
        {
            int[] pile = Symbols(slot);
            Assert.Equal(3, pile.Length);
            // Each starting pile holds three symbols, and no two neighbours are equal.
            Assert.True(pile[0] != pile[1] && pile[1] != pile[2]);
        }
        Assert.False(Still());
        Assert.NotEqual(Falling()[0].Col, Falling()[1].Col);
    }

    [Fact]
    public void ALandingSymbolStacksOrCancelsWithAnEqualOne()
    {
        Start();
        Run("click Level0-0");
        // The first symbol copies the top of slot 0, so it cancels with it and the pile is left
        // empty. Slot 1 gets a different symbol, so its pile grows from one to two, and the score
        // becomes 1.
        Put(Falling()[0], 0, Top(0));
        Put(Falling()[1], 1, Other(1));
        Drop();
        Assert.Empty(Pile(0));
        Assert.Equal(2, Pile(1).Count);
        Assert.Equal("1", DataManager.Instance.CurrentScore.ToString());
    }

    [Fact]
    public void AMagnetClearsThePileDownToItsCounterpartOrOnlyItself()
    {
        Start();
        Level(0, 3).IsLocked = false;
        Run("click Level0-3");
        // Making the second symbol of pile 0 a 4 gives the magnet (5) a counterpart there, so pile
        // 0 is cut back to its bottom symbol. Slot 1 has no 4, so only its magnet goes and its
        // pile keeps four.
        Pile(0)[1].SymbolIndex = 4;
        Put(Falling()[0], 0, 5);
        Put(Falling()[1], 1, 5);
        Drop();
        Assert.Single(Pile(0));
        Assert.Equal(4, Pile(1).Count);
        Assert.Equal(5 + 2, DataManager.Instance.CurrentScore);
    }

    [Fact]
    public void ASwipeSwapsTheColumnUnderTheFingerWithItsNeighbour()
    {
        Start();
        Run("click Level0-0");
        Put(Falling()[0], 0, Top(0));
        Put(Falling()[1], 3, 5);
        Drop();
        GameSymbol inSlot1 = Pile(1)[0];
        GameSymbol low = Falling()[0], high = Falling()[1];
        Put(low, 0, 0, 160);
        Put(high, 1, 1, 900);
        // Slot 0 has no column to its left, so this swipe leaves the emptied pile 0 as it is.
        Run("swipe left 0");
        Assert.Empty(Pile(0));
        // Swiping right swaps columns 0 and 1. Slot 0 now holds the pile from slot 1, and the low
        // symbol over slot 0 moves with the column to the x of slot 1.
        Run("swipe right 0", "frames 20");
        Assert.Equal(new[] { inSlot1 }, Pile(0));
        Assert.Equal(Scenes.SlotX(1), low.transform.position.x);
        Drop();
        Assert.Equal(new[] { low, high }, Pile(1));
    }

    [Fact]
    public void ASwipeDownDropsThePairAtLeastAtTheDropSpeed()
    {
        Start();
        Run("click Level0-0");
        float y = Falling()[0].transform.position.y;
        Run("frames 1");
        // One frame's fall is under 3 units, while the swipe moves the pair at least 27 at once.
        Assert.True(y - Falling()[0].transform.position.y < 3);
        y = Falling()[0].transform.position.y;
        Run("swipe down 0");
        Assert.True(y - Falling()[0].transform.position.y >= 27);
    }

    [Fact]
    public void TheSpeedRisesEveryNineDropsUpToTheLevelsMaximum()
    {
        Start();
        Run("click Level0-0");
        for (int drop = 1; drop < 9; drop++) DropMagnets();
        Assert.Contains("text Speed: 026", Show());
        // After nine drops at the maximum the speed is still 39, so 39 is the cap for this level.
        DataManager.Instance.CurrentSpeed = DataManager.Instance.CurrentLevelMaxSpeed;
        for (int drop = 0; drop < 9; drop++) DropMagnets();
        Assert.Contains("text Speed: 026", Show());
        Assert.Equal(39, DataManager.Instance.CurrentSpeed);
    }

    [Fact]
    public void EmptyingTheBoardWinsTheLevelAndOpensTheNext()
    {
        string folder = Start();
        Run("click Level0-0");
        Put(Falling()[0], 0, Top(0));
        Put(Falling()[1], 1, Top(1));
        Drop();
        Put(Falling()[0], 2, Top(2));
        Put(Falling()[1], 3, Top(3));
        // The last pair is swiped down without Drop, because Drop waits for a next pair and a won
        // level gives none.
        Run("swipe down 0");
        Until(() => Show().Contains("text Title: YOU WIN!"));
        Assert.Contains("text FinalScore: 104", Show());
        Assert.Equal(104, Level(0, 0).TopScore);
        Assert.Equal(25, Level(0, 0).TopSpeed);
        Assert.False(Level(0, 1).IsLocked);
        Assert.Contains("[Leaderboard] progress: level 0 of episode 0", Log.ToString());
        Assert.Contains("[Leaderboard] score 104 on board 0", Log.ToString());
        Assert.Contains("[Ads] interstitial shown", Log.ToString());
        Run("click Continue", "click Level0-1");
        Assert.Equal(2, Pile(0).Count);
        Restart(folder);
        DataManager.Instance.Initialize();
        Assert.Equal(104, Level(0, 0).TopScore);
        Assert.False(Level(0, 1).IsLocked);
    }

    [Fact]
    public void ASymbolLandingOnAFullColumnLosesTheLevel()
    {
        Start();
        Level(0, 4).IsLocked = false;
        Run("click Level0-4");
        for (int drop = 0; drop < 4; drop++)
        {
            Assert.DoesNotContain("YOU LOOSE!", Show());
            Put(Falling()[0], 0, Other(0));
            // Only the first drop matches in slot 1, which gives the score of 1. Slot 0 gets a
            // non-matching symbol each time, and its pile ends at 9.
            Put(Falling()[1], 1, drop == 0 ? Top(1) : 5, 995);
            Run("swipe down 0", "frames 40");
        }
        Until(() => Show().Contains("text Title: YOU LOOSE!"));
        Assert.Equal(9, Pile(0).Count);
        Assert.Contains("text FinalScore: 1", Show());
        Assert.Equal(1, Level(0, 4).TopScore);
        Assert.Equal(25, Level(0, 4).TopSpeed);
        Run("click Continue");
        Assert.NotNull(Find<MapController>());
    }

    [Fact]
    public void ASpeedLevelStartsEmptyAndEndsOnlyOnOverflow()
    {
        Start();
        Run("click Speed0");
        Assert.All(Enumerable.Range(0, 4), slot => Assert.Empty(Pile(slot)));
        DropMagnets();
        for (int drop = 0; drop < 5; drop++)
        {
            Assert.DoesNotContain("GameOverDialog", Show());
            // Both symbols go over slot 0 at different heights, so that pile grows by two with
            // each drop.
            Put(Falling()[0], 0, 0, 990);
            Put(Falling()[1], 0, 1, 1100);
            Run("swipe down 0", "frames 50");
        }
        Until(() => Show().Contains("text Title: YOU LOOSE!"));
    }

    [Fact]
    public void EscapePausesAndResumesAndQuitReturnsToTheMap()
    {
        Start();
        Run("click Level0-0", "escape");
        Assert.Contains("dialog PauseDialog", Show());
        Assert.Contains("[Ads] banner shown", Log.ToString());
        Assert.True(Still());
        Run("escape", "frames 30");
        Assert.DoesNotContain("dialog PauseDialog", Show());
        Assert.False(Still());
        Run("click Pause", "click Quit");
        Assert.NotNull(Find<MapController>());
        Assert.Contains("[Ads] interstitial shown", Log.ToString());
    }

    [Fact]
    public void ShareSendsTheScore()
    {
        Start();
        Run("click Level0-0");
        Put(Falling()[0], 0, Top(0));
        Put(Falling()[1], 1, 5);
        Drop();
        // The score shared is the 1 from the single cancellation.
        Find<GameUiController>().ShareImage();
        Assert.Contains("[Share] screenshot shared with score 1", Log.ToString());
    }
}
