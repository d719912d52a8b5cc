/*
 * Serializable progress for one episode: a lock flag and the level records, with an id fixed at
 * construction.
 */
using System;

[Serializable]
public class PlayerEpisodeData
{
	private int id;
	private PlayerLevelData[] levels;
	private bool isLocked = true;

	public PlayerEpisodeData(int id)
	{
		this.id = id;
	}

	public int Id 
	{
		get{ return id; }
	}

	public PlayerLevelData[] Levels 
	{
		get{ return levels; }
		set{ levels = value; }
	}

	public bool IsLocked 
	{
		get{ return isLocked; }
		set{ isLocked = value; }
	}
}
