/*
 * Keeps one shared game state object that loads, merges, saves and reports the player's progress.
 * Initialize waits for the store to start. Setup then loads saved progress from a binary file
 * under the persistent data path, or builds fresh progress, builds the fixed episode and level
 * tables and selects the first level. PlayLevel picks the current episode and level, and
 * CompleteLevel records the best speed and score, unlocks what follows and reports to the
 * leaderboard. Changes go through InvalidateData, which raises a change counter and rewrites the
 * file. Cloud copies replace local data only when their counter is higher.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using Soomla.Store;

public class DataManager
{
	/// <summary>
	/// Set in Setup; InvalidateData, SaveData and the cloud merges write to this path, so they need
	/// Setup to have run first.
	/// </summary>
	private string fileKeyPath;

	private PlayerData playerData;
	/// <summary>
	/// Static tables rebuilt by InitializeLvlData on every start: levels[i] has
	/// episodes[i].LevelCount entries, indexed by episode and then by level.
	/// </summary>
	private EpisodeData[] episodes;
	private LevelData[][] levels;
	/// <summary>
	/// Reset to the level's start speed in PlayLevel and compared with TopSpeed in CompleteLevel.
	/// </summary>
	private float currentSpeed = 0;
	private int currentScore = 0;
	private LevelData currentLevelData;
	private EpisodeData currentEpisodeData;

	private bool initialized = false;

	/// <summary>
	/// Zero also means not loaded yet: the getter rereads PlayerPrefs whenever the cached value is
	/// 0, so index 0 is read from storage on each get.
	/// </summary>
	private int lastPlayedEpisodeIndex = 0;

	public static bool DeniedPlayServices
	{
		get{
			// Stored as an int: 1 means true, any other value means false, and a missing key reads
			// as false.
			return PlayerPrefs.GetInt ("hasDeniedPlayServices", 0) == 1;
		}
		set{ 
			PlayerPrefs.SetInt ("hasDeniedPlayServices", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Invoked at the end of Setup, after the data is loaded and the first level is selected.
	/// </summary>
	public Action OnSetupComplete;

	public EpisodeData CurrentEpisodeData
	{
		get{ return currentEpisodeData; }
	}

	public LevelData CurrentLevelData
	{
		get{ return currentLevelData; }
	}

	/// <summary>
	/// Created when the class is first used; Initialize must still run before the data members are
	/// usable.
	/// </summary>
	private static DataManager instance = new DataManager();

	private bool isTutorial = false;

	private int tutorialSavedSpeed = 0;

	private int tutorialSavedTier = 0;

	public int TutorialSavedSpeed
	{
		get{ return tutorialSavedSpeed; }
		set{ tutorialSavedSpeed = value; }
	}

	public int TutorialSavedTier
	{
		get{ return tutorialSavedTier; }
		set{ tutorialSavedTier = value; }
	}

	public static DataManager Instance 
	{
		get {
			return instance;
		}
	}

	public bool IsTutorial 
	{
		get{ return isTutorial; }
		set{ isTutorial = value; }
	}

	public int CurrentScore 
	{
		get{ return currentScore; }
		set{ currentScore = value; }
	}

	public PlayerData PlayerData {
		get {
			return playerData;
		}
		set {
			playerData = value;
		}
	}

	public bool Initialized 
	{
		get{ return initialized; }
	}

	/// <summary>
	/// These read through currentLevelData, which stays null until Setup calls PlayLevel.
	/// </summary>
	public int CurrentLevelTier 
	{
		get{ return currentLevelData.Tier; }
	}

	public float CurrentLevelSpeed 
	{
		get{ return currentLevelData.Speed; }
	}

	public float CurrentLevelMaxSpeed 
	{
		get{ return currentLevelData.MaxSpeed; }
	}

	public float CurrentSpeed 
	{
		get{ return currentSpeed; }
		set{ currentSpeed = value; }
	}

	public bool IsTierLevel 
	{
		// Only episode 3 levels get tier -1 in InitializeLvlData, so this is false just for those
		// levels.
		get{ return !(currentLevelData.Tier == -1); }
	}

	public void Initialize()
	{
		// If the store isn't ready, Setup runs from its initialized event and unhooks itself
		// there; otherwise it runs at once.
		if (!SoomlaStore.Initialized) {
			StoreEvents.OnSoomlaStoreInitialized += Setup;
			SoomlaStore.Initialize (new CoinsAsset ());
		} else {
			Setup ();
		}
	}

	public int LastPlayedEpisodeIndex 
	{ 
		get{
			if (lastPlayedEpisodeIndex == 0) {
				lastPlayedEpisodeIndex = PlayerPrefs.GetInt ("asdasfafsasdfasfd123r123r12r3", 0);
			}	
			return lastPlayedEpisodeIndex; 
		} 
		set{ 
			lastPlayedEpisodeIndex = value;
			PlayerPrefs.SetInt ("asdasfafsasdfasfd123r123r12r3", value);
			PlayerPrefs.Save ();
		} 
	}

	private void Setup()
	{
		// Unhooks first, so a later store initialization doesn't run Setup a second time.
		StoreEvents.OnSoomlaStoreInitialized -= Setup;
		fileKeyPath = Application.persistentDataPath + "/info.dat";
		if (File.Exists(fileKeyPath)) 
		{
			// readData leaves playerData null when the file doesn't deserialize to PlayerData, and
			// the null check below then treats it as having no save.
			readData (fileKeyPath);
		}
		// The level tables come from code on each start, not from the save; only player progress
		// is kept in the file.
		InitializeLvlData ();
		if (playerData == null) {
			InitializePlayerLvlData ();
			InitializeUpgradesData ();
			InvalidateData ();
		}
		// Selects episode 0, level 0 without storing the index, so CurrentLevelData is set once
		// setup finishes.
		PlayLevel (0, 0, false);
		// Pro status is recomputed from the store balance on each start and overrides the saved
		// flag either way.
		playerData.HasPro = StoreInventory.GetItemBalance ("pro_package")>0;
		initialized = true;
		if (OnSetupComplete != null) {
			OnSetupComplete ();
		}
	}

	/// <summary>
	/// maxLives caps the life count; maxLivesCountDownSecs is the number of seconds it takes to
	/// regain one life in CheckAddLives.
	/// </summary>
	private int maxLives = 5;
	private int maxLivesCountDownSecs = 60;
	private int maxLevelsPerEpisode = 5;

	private void InitializeLvlData()
	{
		episodes = new EpisodeData[]
		{
			new EpisodeData(0, false, 0, maxLevelsPerEpisode),
			new EpisodeData(1, false, 0, maxLevelsPerEpisode),
			new EpisodeData(2, false, 0, maxLevelsPerEpisode),
			new EpisodeData(3, false, 0, 3)
		};
		levels = new LevelData[episodes.Length][];
		for (int i = 0; i < episodes.Length; i++) {
			levels [i] = new LevelData[episodes [i].LevelCount];
			for (int j = 0; j < episodes [i].LevelCount; j++) {
				float speed = 0;
				float maxSpeed = 0;
				int tier = -1;
				// Episodes 0 to 2 give every level the episode's speed pair, and the tier is the
				// level index; episode 3 gives level j speed pair j and tier -1. For example,
				// episode 1 level 2 gets 40/64 and tier 2, and episode 3 level 2 gets 65/300 and
				// tier -1.
				if (i == 3) {
					speed = GetSpeedFromIndex (j, out maxSpeed);
				} else {
					speed = GetSpeedFromIndex (i, out maxSpeed);
					tier = j;
				}
				// LevelData does not store the first argument; lock state is kept per player in
				// PlayerLevelData.
				levels [i] [j] = new LevelData (j == 0, j, speed, maxSpeed, tier);
			}
		}
	}

	/// <summary>
	/// Uses the static table's level counts to index the player's arrays, so both must have the
	/// same shape.
	/// </summary>
	public float GetTotalScore()
	{
		float result = 0;
		for (int i = 0; i < episodes.Length; i++) {
			for (int j = 0; j < episodes[i].LevelCount; j++) {
				result += playerData.Episodes [i].Levels[j].TopScore;
			}
		}
		return result;
	}

	/// <summary>
	/// Maps an index to a start speed and a max speed: 0 gives 25/39, 1 gives 40/64, 2 gives
	/// 65/300, and any other index gives 25/50.
	/// </summary>
	private float GetSpeedFromIndex(int index, out float maxSpeed)
	{
		switch (index) {
		case 0:
			maxSpeed = 39;
			return 25;
		case 1:
			maxSpeed = 64;
			return 40;
		case 2:
			maxSpeed = 300;
			return 65;
		default:
			maxSpeed = 50;
			return 25;
		}
	}

	private void InitializePlayerLvlData()
	{
		playerData = new PlayerData ();
		// Credits is backed by the store's coin balance, so this gives or takes coins until the
		// balance is 10.
		playerData.Credits = 10;
		playerData.Episodes = new PlayerEpisodeData [episodes.Length];
		for (int i = 0; i < episodes.Length; i++) {
			PlayerEpisodeData playerEpisodeData = new PlayerEpisodeData (i);
			playerEpisodeData.Levels = new PlayerLevelData [episodes[i].LevelCount];
			playerEpisodeData.IsLocked = false;
			// Every episode starts unlocked; episodes 0 to 2 open only their first level, while
			// episode 3 opens all of its levels.
			if (i < 3) {
				for (int j = 0; j < episodes [i].LevelCount; j++) {
					PlayerLevelData playerLvlData = new PlayerLevelData (j);
					if (j == 0) {
						playerLvlData.IsLocked = false;
					} else {
						playerLvlData.IsLocked = true;
					}
					playerEpisodeData.Levels [j] = playerLvlData;
				}
			} else {
				for (int j = 0; j < episodes [i].LevelCount; j++) {
					PlayerLevelData playerLvlData = new PlayerLevelData (j);
					playerLvlData.IsLocked = false;
					playerEpisodeData.Levels [j] = playerLvlData;
				}
			}
			playerData.Episodes [i] = playerEpisodeData;
		}
	}

	private void InitializeUpgradesData()
	{
		UpgradesData upgs = new UpgradesData ();
		// One slot, holding the lives upgrade at ID_LIVES, starting full at maxLives with price
		// 10.
		upgs.PowerUpsList = new UpgradeData[UpgradesData.MAX_POWER_UPS];
		playerData.UpgradesData = upgs;
		playerData.UpgradesData.AddedBonusesFlags = new bool[1];
		playerData.UpgradesData [UpgradesData.ID_LIVES] = new UpgradeData (UpgradesData.ID_LIVES, maxLives, 10);
	}

	/// <summary>
	/// A negative tier makes speed a level index within episode 3; otherwise speed is the episode
	/// index and tier the level index. For example, (2, -1) selects episode 3 level 2, and (1, 4)
	/// selects episode 1 level 4.
	/// </summary>
	public void PlayLevel(int speed, int tier, bool saveId)
	{
		currentScore = 0;
		if (tier < 0) {
			// Indexes by the stored Id of player episode 3, which InitializePlayerLvlData sets to
			// 3.
			currentEpisodeData = episodes [playerData.Episodes [3].Id];
			currentLevelData = levels [3] [speed];
			if (saveId) {
				LastPlayedEpisodeIndex = 3;
			}
		} else {
			currentEpisodeData = episodes [speed];
			currentLevelData = levels [speed] [tier];
			if (saveId) {
				LastPlayedEpisodeIndex = speed;
			}
		}
		currentSpeed = currentLevelData.Speed;
	}

	public void MakePro()
	{
		playerData.HasPro = true;
		InvalidateData ();
	}

	public bool HasPro()
	{
		return playerData.HasPro;
	}

	/// <summary>
	/// Marks the data for upload, raises the counter that the cloud merges compare, and rewrites
	/// the local file.
	/// </summary>
	public void InvalidateData()
	{
		playerData.IsDirty = true;
		playerData.LocalChangesCounter++;
		writeData (fileKeyPath);
	}

	public void SaveData()
	{
		writeData (fileKeyPath);
	}

	/// <summary>
	/// Base64 of the same binary form that writeData stores, or null if serialization throws;
	/// ToArray still works after the stream is closed.
	/// </summary>
	public string GetPlayerDataToString()
	{
		try{
			MemoryStream m = new MemoryStream();
			BinaryFormatter bf = new BinaryFormatter();
			using (m)
			{
				bf.Serialize(m, playerData);
				m.Close();
			}
			return Convert.ToBase64String(m.ToArray());
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Adopts the cloud copy only when its change counter is strictly higher, then re-applies the
	/// store's Pro status and saves. On an equal or lower counter the local data stays, but it is
	/// still marked clean. Bad Base64 or a failed deserialization throws into the empty catch and
	/// changes nothing.
	/// </summary>
	public void readPlayerDataFromString(string data)
	{
		MemoryStream m = null;
		try
		{
			byte[] rawData = Convert.FromBase64String(data);
			m = new MemoryStream(rawData);
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new PlayerDataBinder ();
			object obj = bf.Deserialize(m);
			if(obj.GetType() == typeof(PlayerData))
			{
				PlayerData cloudPlayerData = (PlayerData)obj;
				long counter = cloudPlayerData.LocalChangesCounter;
				if(counter > playerData.LocalChangesCounter)
				{
					playerData = cloudPlayerData;
					CheckExtras();
					writeData (fileKeyPath);
				}
				playerData.IsDirty = false;
			}
		}
		catch(Exception)
		{
		}
		finally{ 
			if(m != null)m.Close();
		}
	}
		

	/// <summary>
	/// Same merge rule as readPlayerDataFromString, taking raw bytes instead of Base64 text.
	/// </summary>
	public void readPlayerDataFromBytes(byte[] rawData)
	{
		MemoryStream m = null;
		try
		{
			m = new MemoryStream(rawData);
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new PlayerDataBinder ();
			object obj = bf.Deserialize(m);
			if(obj.GetType() == typeof(PlayerData))
			{
				PlayerData cloudPlayerData = (PlayerData)obj;
				long counter = cloudPlayerData.LocalChangesCounter;
				if(counter > playerData.LocalChangesCounter)
				{
					playerData = cloudPlayerData;
					CheckExtras();
					playerData.IsDirty = false;
					writeData (fileKeyPath);
				}
				playerData.IsDirty = false;
			}
		}
		catch(Exception)
		{
		}
		finally{ 
			if(m != null)m.Close();
		}
	}

	/// <summary>
	/// Raw-bytes counterpart of GetPlayerDataToString, returning null on failure.
	/// </summary>
	public byte[] PlayerDataToBytes()
	{
		try{
			MemoryStream m = new MemoryStream();
			BinaryFormatter bf = new BinaryFormatter();
			using (m)
			{
				bf.Serialize(m, playerData);
				m.Close();
			}
			return m.ToArray();
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Can only turn Pro on: a store balance above zero sets it, and an existing true value is
	/// never cleared.
	/// </summary>
	public void CheckExtras()
	{
		if (!playerData.HasPro) {
			playerData.HasPro = StoreInventory.GetItemBalance ("pro_package")>0;
		}
	}

	private void writeData(string path)
	{
		// FileMode.Create truncates the file, so each write replaces its whole contents.
		using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize (fs, playerData);
			fs.Close ();
		}
	}

	/// <summary>
	/// Only the three caught exception kinds are ignored, leaving playerData as it was (null at
	/// startup); other errors propagate out to Setup.
	/// </summary>
	private void readData(string path)
	{
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				object obj = bf.Deserialize	(fs);
				if(obj.GetType() == typeof(PlayerData))
				{
					playerData = (PlayerData)obj;
				}
			}
			catch(TypeLoadException) {
			}
			catch(System.Runtime.Serialization.SerializationException) {
			}
			catch(System.ArgumentException) {
			}
			finally{
				fs.Close();
			}
		} 
	}

	/// <summary>
	/// Opens the next level in the same episode or, after the last level, the next episode and its
	/// first level; if neither exists, both outputs stay 0. For example, level 4 of episode 0 opens
	/// episode 1 level 0.
	/// </summary>
	private void UnlockNextLevel(out int nextEpisodeId, out int nextLevelId)
	{
		nextLevelId = 0;
		nextEpisodeId = 0;
		if ((currentLevelData.Id + 1) < currentEpisodeData.LevelCount) {
			playerData.Episodes [currentEpisodeData.Id].Levels [currentLevelData.Id + 1].IsLocked = false;
			nextLevelId = currentLevelData.Id + 1;
			nextEpisodeId = currentEpisodeData.Id;
		} else if ((currentEpisodeData.Id + 1) < playerData.Episodes.Length) {
			playerData.Episodes [currentEpisodeData.Id + 1].IsLocked = false;
			playerData.Episodes [currentEpisodeData.Id + 1].Levels [0].IsLocked = false;
			nextLevelId = 0;
			nextEpisodeId = currentEpisodeData.Id + 1;
		}
	}

	public void CompleteLevel(bool unlockNext)
	{
		// Only tier levels get the bonus and the unlock: level index k adds (k+1)*100, so
		// finishing level 2 adds 300.
		if (IsTierLevel && unlockNext) {
			int nextEpisodeId = 0, nextLevelId = 0;
			currentScore += (currentLevelData.Id + 1) * 100;
			UnlockNextLevel (out nextEpisodeId, out nextLevelId);

			if (LeaderBoardHandler.Instance.IsLoggedIn) {
				LeaderBoardHandler.Instance.ReportProgress (currentLevelData.Id, currentEpisodeData.Id);
			}
		}
		// Top speed and top score are kept as maxima, so a worse run never lowers them.
		if (playerData.Episodes [currentEpisodeData.Id].Levels [currentLevelData.Id].TopSpeed < currentSpeed) {
			playerData.Episodes [currentEpisodeData.Id].Levels [currentLevelData.Id].TopSpeed = currentSpeed;
		}
		if (playerData.Episodes [currentEpisodeData.Id].Levels [currentLevelData.Id].TopScore < currentScore) {
			playerData.Episodes [currentEpisodeData.Id].Levels [currentLevelData.Id].TopScore = currentScore;
		}
		InvalidateData ();

		SubmitToLeaderBoard();
	}

	/// <summary>
	/// Board k gets the sum of episode k's top scores plus the top score of episode 3 level k. A
	/// tier level uses its episode as k, and an episode 3 level uses its level index. Nothing is
	/// reported unless the player is logged in.
	/// </summary>
	public void SubmitToLeaderBoard()
	{
		int id = 0;
		float score = 0;
		float scoreSum = 0;
		if (LeaderBoardHandler.Instance.IsLoggedIn) {
			if (IsTierLevel) {
				for (int i = 0; i < playerData.Episodes [currentEpisodeData.Id].Levels.Length; i++) {
					scoreSum += playerData.Episodes [currentEpisodeData.Id].Levels [i].TopScore;
				}
				score = scoreSum + playerData.Episodes [3].Levels [currentEpisodeData.Id].TopScore;
				id = currentEpisodeData.Id;
			} else {
				for (int i = 0; i < playerData.Episodes [currentLevelData.Id].Levels.Length; i++) {
					scoreSum += playerData.Episodes [currentLevelData.Id].Levels [i].TopScore;
				}
				score = scoreSum + playerData.Episodes [3].Levels [currentLevelData.Id].TopScore;
				id = currentLevelData.Id;
			}
			LeaderBoardHandler.Instance.ReportScore (id, score);
			float totalScore = GetTotalScore ();
			LeaderBoardHandler.Instance.ReportScoreProgress(totalScore);
		}
	}

	public void RemoveLife()
	{
		// Stamps the time only when dropping from full lives, so refill timing counts from the
		// first missing life.
		if (instance.playerData.UpgradesData [UpgradesData.ID_LIVES].Amount == maxLives) {
			playerData.LostLiveTime = GetCurrentTime ();
		}
		playerData.UpgradesData [UpgradesData.ID_LIVES].Amount--;
		InvalidateData ();
	}

	public void AddLife()
	{
		instance.playerData.UpgradesData [UpgradesData.ID_LIVES].Amount++;
		Instance.InvalidateData ();
	}

	/// <summary>
	/// Whole seconds since the Unix epoch in UTC, truncated to int.
	/// </summary>
	public int GetCurrentTime()
	{
		TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1);
		return (int)span.TotalSeconds;
	}

	/// <summary>
	/// Below max, adds one life per full 60 s since LostLiveTime and keeps the leftover part of a
	/// minute. For example, after 150 s, rest is 30, two lives are added, LostLiveTime becomes now
	/// minus 30, and the next life comes in 30 s. Returns true only when lives were added, capped
	/// at maxLives.
	/// </summary>
	public bool CheckAddLives(out int timePassed, out int timeTillNextLife, out bool hasMaxLives)
	{
		int currentLives = playerData.UpgradesData [UpgradesData.ID_LIVES].Amount;
		if (currentLives < maxLives) {
			timeTillNextLife = 0;
			hasMaxLives = false;
			int currentTime = GetCurrentTime ();
			timePassed = currentTime - Instance.PlayerData.LostLiveTime;
			int rest = ((int)Mathf.Floor (timePassed % maxLivesCountDownSecs));
			// For example, 20 s after losing a life, rest is 20, so the next life is 40 s away.
			timeTillNextLife = maxLivesCountDownSecs - rest;
			if (timePassed >= maxLivesCountDownSecs) {
				int livesToAdd = (int)Mathf.Floor (timePassed / maxLivesCountDownSecs);
				instance.playerData.LostLiveTime = GetCurrentTime () - rest;
				instance.playerData.UpgradesData [UpgradesData.ID_LIVES].Amount += livesToAdd;
				if (instance.playerData.UpgradesData [UpgradesData.ID_LIVES].Amount >= maxLives) {
					hasMaxLives = true;
					instance.playerData.UpgradesData [UpgradesData.ID_LIVES].Amount = maxLives;
				}
				InvalidateData ();
				return true;
			}
		} else {
			hasMaxLives = true;
			timePassed = 0;
			timeTillNextLife = 0;
		}
		return false;
	}

	public static bool HasRateFlag()
	{
		return PlayerPrefs.GetInt ("hasRated", 0) == 1;
	}

	public static void SetRateFlag(bool hasrated)
	{
		PlayerPrefs.SetInt ("hasRated", hasrated ? 1 : 0);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Decrements and saves a counter that starts at 2: the first call returns false, and the
	/// second and every later call return true.
	/// </summary>
	public static bool GetRateCount()
	{
		int count = PlayerPrefs.GetInt ("countRated", 2);
		PlayerPrefs.SetInt ("countRated", --count);
		PlayerPrefs.Save ();
		return count <= 0;
	}

	// A cloud copy comes from outside the app: its formatter makes only the types of the player's data.
	private class PlayerDataBinder : System.Runtime.Serialization.SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Looks up the name only in PlayerData's assembly and ignores assemblyName; an unknown
			// name gives null, which is not in the list and is rejected.
			Type type = typeof(PlayerData).Assembly.GetType (typeName);
			if (Array.IndexOf (new Type[] { typeof(PlayerData), typeof(UpgradesData), typeof(UpgradeData), typeof(PlayerEpisodeData), typeof(PlayerLevelData) }, type) < 0) {
				throw new System.Runtime.Serialization.SerializationException (typeName);
			}
			return type;
		}
	}
}
