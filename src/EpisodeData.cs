/*
 * Describes one episode in the fixed level table: its id, its level count, a start index and a
 * lock flag. DataManager builds these on each start and uses Id and LevelCount to index its
 * arrays.
 */
using UnityEngine;

public class EpisodeData
{
	private int id;

	public EpisodeData(int id, bool isLocked, int startLevelIndex, int noLevels):this(id, isLocked)
	{
		this.startLevelIndex = startLevelIndex;
		LevelCount = noLevels;
	}

	private bool isLocked = true;

	private int startLevelIndex;
	private int levelCount; 

	public EpisodeData(int id, bool isLocked)
	{
		this.id = id;
		this.isLocked = isLocked;
	}

	public bool IsLocked
	{
		get{ return isLocked; }
		set{ isLocked = value; }
	}

	public int LevelCount
	{
		get{ return levelCount; }
		set{ levelCount = value; }
	}

	public int StartLevelIndex
	{
		get{ return startLevelIndex; }
		set{ startLevelIndex = value; }
	}

	public int Id
	{
		get{ return id; }
		set{ id = value; }
	}
}
