/*
 * Holds upgrade slots reached by id through the indexer; DataManager sizes the list to
 * MAX_POWER_UPS (one), so ID_LIVES is its only slot.
 */
using System;
using UnityEngine;
 
[Serializable]
public class UpgradesData
{
	public const short ID_LIVES = 0;

	public const short MAX_POWER_UPS = 1;

	private UpgradeData[] powerUpsList;

	private bool[] addedBonusesFlags;

	public bool[] AddedBonusesFlags 
	{
		get{ return addedBonusesFlags; }
		set{ addedBonusesFlags = value; }
	}

	public UpgradeData[] PowerUpsList 
	{
		get{ return powerUpsList; }
		set{ powerUpsList = value; }
	}

	public UpgradeData this[int i]
	{
		get {
			return powerUpsList[i]; 
		}
		set {
			powerUpsList[i] = value;
		}
	}
}
