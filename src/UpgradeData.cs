/*
 * Serializable amount and price of one upgrade; for the lives upgrade, Amount is the life count
 * that DataManager lowers and refills.
 */
using System;

[Serializable]
public class UpgradeData
{
	private int id;
	private int amount;
	private int price;

	public UpgradeData(int id, int amount, int price)
	{
		this.id = id;
		this.amount = amount;
		this.price = price;
	}

	public int Id 
	{
		get{ return id; }
		set{ id = value; }
	}

	public int Amount {
		get {
			return amount;
		}
		set {
			amount = value;
		}
	}

	public int Price {
		get {
			return price;
		}
		set {
			price = value;
		}
	}
}
