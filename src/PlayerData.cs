/*
 * Serializable player progress written to disk and to the cloud: per-episode level records, the
 * lives upgrade, when a life was lost, the Pro flag and a change counter that decides which copy
 * wins a merge.
 */
using System;

[Serializable]
public class PlayerData
{

	private UpgradesData upgradesData;
	private PlayerEpisodeData[] episodes;

	private int credits = 0;

	private int lostLiveTime = 0;

	private long localChangesCounter = 0;

	public long LocalChangesCounter
	{
		get{ return localChangesCounter; }
		set{ localChangesCounter = value; }
	}

	private bool hasPro = false;

	private bool isDirty;

	private bool seenTutorial;

	public bool HasSeenTutorial
	{
		get{ return seenTutorial; }
		set{ seenTutorial = value; }
	}

	public bool IsDirty 
	{
		get{ return isDirty; }
		set{ isDirty = value; }
	}

	public bool HasPro
	{
		get{ return hasPro; }
		set{ hasPro = value; }
	}

	public int LostLiveTime
	{
		get{ return lostLiveTime; }
		set{ lostLiveTime = value; }
	}

	/// <summary>
	/// Not stored in the object: the getter reads the store's coin balance, and the setter gives or
	/// takes the difference. For example, with a balance of 4, setting 10 gives 6 coins.
	/// </summary>
	public int Credits
	{
		get{ return Soomla.Store.StoreInventory.GetItemBalance("currency_coins"); }
		set{ 
			int diff = value - Soomla.Store.StoreInventory.GetItemBalance ("currency_coins");
			if (diff > 0)
			{
				Soomla.Store.StoreInventory.GiveItem("currency_coins", diff);
			}
			else if(diff < 0)
			{
				Soomla.Store.StoreInventory.TakeItem("currency_coins", -1 * diff);
			}
		}
	}

	public UpgradesData UpgradesData 
	{
		get{ return upgradesData; }
		set{ upgradesData = value; }
	}

	public PlayerEpisodeData[] Episodes 
	{
		get{ return episodes; }
		set{ episodes = value; }
	}
}
