/*
 * Unit checks that call Restart, which returns a save folder that can be passed back to reload
 * saved state. They cover the audio sources and the saving of the sound and music switches, the
 * timing of lives coming back, replacing the player from a cloud copy only when the copy has more
 * changes, the rating prompt counter, the object pool and the total score.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using static Harness;

public class UnitTests
{
    [Fact]
    public void TheSoundsPlayOnTheirOwnSourcesAndTheSwitchesAreSaved()
    {
        string folder = Restart();
        Assert.True(AudioManager.HasSound() && AudioManager.HasMusic());
        GameObject host = new GameObject("Audio");
        host.AddComponent<AudioManager>();
        AudioManager audio = AudioManager.Instance;
        AudioSource[] sources = host.GetComponents<AudioSource>();
        // One source per clip in this order, so sources[0] is the music and the only one checked
        // to loop.
        Assert.Equal(new[] { "music", "clickmenus", "singlemagnetremoved", "monstersremoved", "slide", "twomagnets", "monsterlands" }, sources.Select(s => s.clip.name));
        Assert.True(sources[0].loop);
        audio.PlayGameMusic();
        audio.PlayButtonClick();
        audio.PlayMagnetRemoved();
        audio.PlayMonsterRemoved();
        audio.PlayMonsterSlide();
        audio.PlayTwoMagnets();
        audio.PlayMonsterHit();
        // Each Play method drives its own source, so all seven play at once.
        Assert.All(sources, s => Assert.True(s.isPlaying));
        AudioManager.SetSoundOff();
        AudioManager.SetMusicOff();
        // The click source is stopped by hand so that the next click, with sound off, can be seen
        // not to start it again.
        sources[1].Stop();
        audio.PlayButtonClick();
        audio.RePlayGameMusic();
        Assert.False(sources[1].isPlaying);
        // A single "play music" line means RePlayGameMusic with music off did not play it again.
        Assert.Single(Log.ToString().Split('\n'), l => l == "[Audio] play music");
        Restart(folder);
        new GameObject("Audio").AddComponent<AudioManager>();
        // The switches read back as off after a relaunch from the same folder, so they were saved.
        Assert.False(AudioManager.HasSound() || AudioManager.HasMusic());
        AudioManager.Instance.PlayMonsterHit();
        Assert.Empty(Log.ToString());
    }

    [Fact]
    public void ALifeComesBackForEachFullMinuteUpToFive()
    {
        Restart();
        DataManager data = DataManager.Instance;
        data.Initialize();
        UpgradeData lives = data.PlayerData.UpgradesData[UpgradesData.ID_LIVES];
        data.RemoveLife();
        int stamp = data.PlayerData.LostLiveTime;
        // The loss stamp is the current time in seconds, allowing one second of clock tick.
        Assert.InRange(stamp, data.GetCurrentTime() - 1, data.GetCurrentTime());
        data.PlayerData.LostLiveTime = stamp - 5;
        // With a stamp already set, a second loss keeps the older one: 5 lives minus 2 is 3.
        data.RemoveLife();
        Assert.Equal((3, stamp - 5), (lives.Amount, data.PlayerData.LostLiveTime));
        data.PlayerData.LostLiveTime = data.GetCurrentTime() - 30;
        // At 30 seconds no life is back, and 29 to 30 seconds remain until one is.
        Assert.False(data.CheckAddLives(out _, out int till, out bool full));
        Assert.InRange(till, 29, 30);
        data.PlayerData.LostLiveTime = data.GetCurrentTime() - 60;
        // At 60 seconds one life returns (3 to 4), the lives are not yet full, and the countdown
        // starts over at 59 to 60.
        Assert.True(data.CheckAddLives(out _, out till, out full));
        Assert.Equal((4, false), (lives.Amount, full));
        Assert.InRange(till, 59, 60);
        // 200 seconds is three full minutes, 4 plus 3, capped at 5, so the lives are now full.
        data.PlayerData.LostLiveTime = data.GetCurrentTime() - 200;
        Assert.True(data.CheckAddLives(out _, out till, out full));
        Assert.Equal((5, true), (lives.Amount, full));
    }

    [Fact]
    public void ACloudCopyReplacesThePlayerOnlyWhenItHasMoreChanges()
    {
        Restart();
        DataManager.Instance.Initialize();
        string older = DataManager.Instance.GetPlayerDataToString();
        Level(0, 0).TopScore = 50;
        // Two invalidations give the newer copy more changes than the older one, so reading the
        // older copy back leaves the score at 50.
        DataManager.Instance.InvalidateData();
        DataManager.Instance.InvalidateData();
        string newer = DataManager.Instance.GetPlayerDataToString();
        byte[] newerBytes = DataManager.Instance.PlayerDataToBytes();
        DataManager.Instance.readPlayerDataFromString(older);
        Assert.Equal(50, Level(0, 0).TopScore);

        string folder = Restart();
        DataManager.Instance.Initialize();
        // Neither a string nor bytes that fail to read change the fresh player, whose score stays
        // 0.
        DataManager.Instance.readPlayerDataFromString("not a copy");
        DataManager.Instance.readPlayerDataFromBytes(new byte[] { 1, 2, 3 });
        Assert.Equal(0, Level(0, 0).TopScore);
        // The fresh player has fewer changes than the newer copy, so the copy replaces it, and a
        // relaunch shows the replacement was saved.
        DataManager.Instance.readPlayerDataFromString(newer);
        Assert.Equal(50, Level(0, 0).TopScore);
        Restart(folder);
        DataManager.Instance.Initialize();
        Assert.Equal(50, Level(0, 0).TopScore);

        Restart();
        DataManager.Instance.Initialize();
        // The byte form of the same copy replaces the player in the same way.
        DataManager.Instance.readPlayerDataFromBytes(newerBytes);
        Assert.Equal(50, Level(0, 0).TopScore);

        // A copy of a type other than the player's data is not made at all.
        MemoryStream foreign = new MemoryStream();
        new BinaryFormatter().Serialize(foreign, new ForeignCopy());
        DataManager.Instance.readPlayerDataFromString(Convert.ToBase64String(foreign.ToArray()));
        DataManager.Instance.readPlayerDataFromBytes(foreign.ToArray());
        Assert.False(ForeignCopy.Made);
    }

    [Serializable]
    class ForeignCopy : IDeserializationCallback
    {
        /// <summary>
        /// Set only by OnDeserialization, which BinaryFormatter calls after building the object, so
        /// it stays false unless an instance is deserialized.
        /// </summary>
        public static bool Made;
        public void OnDeserialization(object sender) { Made = true; }
    }

    [Fact]
    public void TheRatingPromptIsDueFromTheSecondCallOn()
    {
        Restart();
        // The first call returns false, and the second and third return true.
        Assert.Equal(new[] { false, true, true }, new[] { DataManager.GetRateCount(), DataManager.GetRateCount(), DataManager.GetRateCount() });
    }

    [Fact]
    public void ThePoolHandsOutInactiveObjectsAndGrowsOnlyWhenItMay()
    {
        Restart();
        GameObject prefab = new GameObject("Thing");
        prefab.SetActive(false);
        // A pool of two that may not grow hands out null once both objects are active.
        NewObjectPoolerScript pool = new NewObjectPoolerScript(prefab, 2, false, true);
        GameObject first = pool.GetPooledObject();
        first.SetActive(true);
        pool.GetPooledObject().SetActive(true);
        Assert.Null(pool.GetPooledObject());
        first.SetActive(false);
        // Deactivating an object returns that same instance to the pool.
        Assert.Same(first, pool.GetPooledObject());
        NewObjectPoolerScript growing = new NewObjectPoolerScript(prefab, 1, true);
        growing.GetPooledObject().SetActive(true);
        // A pool that may grow makes a new object when its single one is active.
        Assert.NotNull(growing.GetPooledObject());
    }

    [Fact]
    public void TheTotalScoreSumsTheTopScoresOfEveryLevel()
    {
        Restart();
        DataManager.Instance.Initialize();
        Level(0, 0).TopScore = 10;
        Level(2, 4).TopScore = 20;
        Level(3, 2).TopScore = 5;
        // Scores from different episodes and levels add up: 10 + 20 + 5 is 35.
        Assert.Equal(35, DataManager.Instance.GetTotalScore());
    }
}
