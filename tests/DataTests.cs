/*
 * Checks that a first start sets up and saves a new player's data, and that changes saved with
 * SaveData are read back from info.dat after a restart on the same folder.
 */
using System.IO;
using System.Linq;
using Xunit;

public class DataTests
{
    [Fact]
    public void ANewPlayerIsSetUpAndReadBackAtTheNextStart()
    {
        string folder = Harness.Start();
        Assert.Contains("text MapCredits: 10", Harness.Show());
        Assert.Contains("[Audio] play music", Harness.Log.ToString());
        PlayerData player = DataManager.Instance.PlayerData;
        Assert.True(DataManager.Instance.Initialized);
        Assert.Equal(10, player.Credits);
        Assert.Equal(5, player.UpgradesData[UpgradesData.ID_LIVES].Amount);
        // Episodes 0 to 2 open only their first level, while every level of episode 3 starts open.
        for (int e = 0; e < 3; e++)
        {
            Assert.False(player.Episodes[e].Levels[0].IsLocked);
            Assert.All(player.Episodes[e].Levels.Skip(1), l => Assert.True(l.IsLocked));
        }
        Assert.All(player.Episodes[3].Levels, l => Assert.False(l.IsLocked));
        Assert.True(File.Exists(Path.Combine(folder, "info.dat")));

        player.Credits = 25;
        player.Episodes[1].Levels[2].IsLocked = false;
        DataManager.Instance.SaveData();
        // Restart clears every static field but keeps the folder, so Initialize can only get the
        // 25 credits and the unlocked level from the saved file.
        Harness.Restart(folder);
        DataManager.Instance.Initialize();
        Assert.Equal(25, DataManager.Instance.PlayerData.Credits);
        Assert.False(DataManager.Instance.PlayerData.Episodes[1].Levels[2].IsLocked);
        Assert.True(DataManager.Instance.PlayerData.Episodes[1].Levels[3].IsLocked);
    }
}
