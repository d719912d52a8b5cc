using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

using Soomla;

/// <summary>
/// Implements <c>IStoreAssets</c> to provide the definitions of the virtual
/// economy.
/// </summary>
public class CoinsAsset : IStoreAssets
{
    /// <summary>
    ///  Code that defines your application's virtual currency (see Virtual Economy).
    /// </summary>
    public const string COIN_CURRENCY_ITEM_ID = "currency_coins";

    /// <summary>
    /// Code that defines the product ID for your iab (in-app-billing) product (see Real Money Store).
    /// </summary>





    public const string TENCOIN_PACK_PRODUCT_ID = "coins10";





    /// <summary>
    /// Each product ID string serves as both the pack's item id and its market product id, so
    /// changing one constant changes both.
    /// </summary>
    public const string FIFTYCOINS_PACK_PRODUCT_ID = "coins50";





    public const string HUNDREDCOINS_PACK_PRODUCT_ID = "coins100";





    public const string HUNDREDFIFTYCOINS_PACK_PRODUCT_ID = "coins150";





    public const string TWOHUNDREDCOINS_PACK_PRODUCT_ID = "coins200";





    public const string TWOHUNDREDFIFTYCOINS_PACK_PRODUCT_ID = "coins250";





    public const string FIVEHUNDREDCOINS_PACK_PRODUCT_ID = "coins500";





    public const string THOUSANDCOINS_PACK_PRODUCT_ID = "coins1000";





    /// <summary>
    /// IAPBanner finds the no-ads item by this string through GetPurchasableItemWithProductId, and
    /// it is also the item id used with StoreInventory.
    /// </summary>
    public const string NO_ADS_LIFETIME_PRODUCT_ID = "pro_package";


    /// <summary>
	///  Virtual Currencies
	/// </summary>
	public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
        // name
        "Coins",
        // description
        "",
        // item id
        COIN_CURRENCY_ITEM_ID
        );


    /// <summary>
    ///  Virtual Currency Packs
    /// </summary>  
    public static VirtualCurrencyPack TENCOINS_PACK = new VirtualCurrencyPack(
        // name
        "10",
        // description
        "Buy 10 coins",
        // item id
        TENCOIN_PACK_PRODUCT_ID,
        // number of currency
		10,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(TENCOIN_PACK_PRODUCT_ID, 0.99));







    /// <summary>
    /// The price per coin falls as packs grow: 10 for 0.99 is about 0.099 a coin, and 50 for 4.99
    /// is about 0.0998.
    /// </summary>
    public static VirtualCurrencyPack FIFTYCOINS_PACK = new VirtualCurrencyPack(
        // name
        "50",
        // description
        "Buy 50 Coins",
        // item id
        FIFTYCOINS_PACK_PRODUCT_ID,
        // number of currency
		50,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(FIFTYCOINS_PACK_PRODUCT_ID, 4.99));

    public static VirtualCurrencyPack HUNDREDCOINS_PACK = new VirtualCurrencyPack(
        // name
        "100",
        // description
        "Buy 100 Coins",
        // item id
        HUNDREDCOINS_PACK_PRODUCT_ID,
        // number of currency
		100,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(HUNDREDCOINS_PACK_PRODUCT_ID, 9.99));

    public static VirtualCurrencyPack HUNDREDFIFTYCOINS_PACK = new VirtualCurrencyPack(
        // name
        "150",
        // description
        "Buy 150 Coins",
        // item id
        HUNDREDFIFTYCOINS_PACK_PRODUCT_ID,
        // number of currency
		150,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(HUNDREDFIFTYCOINS_PACK_PRODUCT_ID, 14.99));

    public static VirtualCurrencyPack TWOHUNDREDCOINS_PACK = new VirtualCurrencyPack(
        // name
        "200",
        // description
        "Buy 200 Coins",
        // item id
        TWOHUNDREDCOINS_PACK_PRODUCT_ID,
        // number of currency
		200,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(TWOHUNDREDCOINS_PACK_PRODUCT_ID, 19.99));

    /// <summary>
    /// At 250 for 20.99 (about 0.084 a coin), this pack costs less per coin than 200 for 19.99
    /// (about 0.1).
    /// </summary>
    public static VirtualCurrencyPack TWOHUNDREDFIFTYCOINS_PACK = new VirtualCurrencyPack(
        // name
        "250",
        // description
        "Buy 250 Coins",
        // item id
        TWOHUNDREDFIFTYCOINS_PACK_PRODUCT_ID,
        // number of currency
		250,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(TWOHUNDREDFIFTYCOINS_PACK_PRODUCT_ID, 20.99));

    public static VirtualCurrencyPack FIVEHUNDREDCOINS_PACK = new VirtualCurrencyPack(
        // name
        "500",
        // description
        "Buy 500 Coins",
        // item id
		FIVEHUNDREDCOINS_PACK_PRODUCT_ID,
        // number of currency
		500,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
		new PurchaseWithMarket(FIVEHUNDREDCOINS_PACK_PRODUCT_ID, 39.99));

    /// <summary>
    /// 1000 for 74.99 is 0.075 a coin, the lowest rate of all the packs.
    /// </summary>
    public static VirtualCurrencyPack THOUSANDCOINS_PACK = new VirtualCurrencyPack(
        // name
        "1000",
        // description
        "Buy 1000 Coins",
        // item id
		THOUSANDCOINS_PACK_PRODUCT_ID,
        // number of currency
		1000,
        // associated currency's item id
        COIN_CURRENCY_ITEM_ID,
        // purchase type (with market or with virtual item)
		new PurchaseWithMarket(THOUSANDCOINS_PACK_PRODUCT_ID, 74.99));


    /// <summary>
    ///  Lifetimes
    /// </summary>
    public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
        // name
        "No Ads",
        // description
        "No More Ads!",
        // item id
        NO_ADS_LIFETIME_PRODUCT_ID,
        // purchase type (with market or with virtual item)
        new PurchaseWithMarket(NO_ADS_LIFETIME_PRODUCT_ID, 0.99));




    /**  Virtual categories **/
    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
        // name
        "General", new List<string>(new string[] { })
    );

    public int GetVersion()
    {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        // Every pack points at COIN_CURRENCY_ITEM_ID, so this single currency must stay listed
        // here.
        return new VirtualCurrency[] { COIN_CURRENCY };
    }

    public VirtualGood[] GetGoods()
    {
        // The no-ads lifetime item is the only good; IAPDialog checks its balance to decide
        // whether to show the promo banner.
        return new VirtualGood[] { NO_ADS_LTVG };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        // IAPDialog sorts the packs by CurrencyAmount, so the order of this array does not set the
        // display order.
        return new VirtualCurrencyPack[] { TENCOINS_PACK, FIFTYCOINS_PACK, HUNDREDCOINS_PACK,
            HUNDREDFIFTYCOINS_PACK, TWOHUNDREDCOINS_PACK, TWOHUNDREDFIFTYCOINS_PACK, FIVEHUNDREDCOINS_PACK,
            THOUSANDCOINS_PACK};
    }

    public VirtualCategory[] GetCategories()
    {
        // The category holds an empty item list.
        return new VirtualCategory[] { GENERAL_CATEGORY };
    }

}
