/*
 * Serializable progress for one level: a lock flag, a best score and a best speed that
 * CompleteLevel only raises, and a star count, with an id fixed at construction.
 */
using System;

[Serializable]
public class PlayerLevelData
{
	private int id;
	private short stars;
	private float topScore;
	private float topSpeed;
	private bool isLocked;

	public PlayerLevelData(int id)
	{
		this.id = id;
		stars = 0;
		TopScore = 0;
	}

	public bool IsLocked
	{
		get{ return isLocked; }
		set{ isLocked = value; }
	}

	public float TopScore 
	{
		get{ return topScore; }
		set{ topScore = value; }
	}

	public float TopSpeed 
	{
		get{ return topSpeed; }
		set{ topSpeed = value; }
	}

	public short Stars 
	{
		get{ return stars; }
		set{ stars = value; }
	}

	public int Id 
	{
		get{ return id; }
	}
}
