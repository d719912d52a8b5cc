/*
 * Per-level settings from DataManager's table: start speed, maximum speed and tier, where tier -1
 * marks an episode 3 level. After construction only Id can change.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelData
{
	private int id;
	[SerializeField]
	private float speed;
	[SerializeField]
	private int tier;
	[SerializeField]
	private float maxSpeed;

	public LevelData(bool isLocked, int id, float speed, float maxSpeed, int tier)
	{
		this.id = id;
		this.speed = speed;
		this.tier = tier;
		this.maxSpeed = maxSpeed;
	}

	public int Id
	{
		get{ return id; }
		set{ id = value; }
	}

	public float MaxSpeed 
	{
		get{ return maxSpeed; }
	}

	public float Speed 
	{
		get{ return speed; }
	}

	public int Tier 
	{
		get{ return tier; }
	}
}
