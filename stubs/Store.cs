// Stand-in for the store plug-in (namespaces Soomla and Soomla.Store): the virtual economy is kept
// for real, with balances in PlayerPrefs; a market purchase goes to the billing stand-in, which
// answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Soomla
{
    // The market's billing. It answers unpaid; only a test's own call may make it pay.
    public static class Billing
    {
        public static bool Paid;
    }
}

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualItem
    {
        public string Name, Description, ItemId;

        public VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    public class PurchaseType { }

    public class MarketItem
    {
        public string ProductId;
        public double Price;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }

        // The price as a market shows it.
        public string MarketPriceAndCurrency
        {
            // This always gives a dollar sign and Price to two decimals, while Soomla fills it
            // from the price string the market reports.
            get { return "$" + Price.ToString("0.00", CultureInfo.InvariantCulture); }
        }
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
    }

    public class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public class VirtualGood : PurchasableVirtualItem
    {
        public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public string Name;
        public List<string> GoodItemIds;

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
            GoodItemIds = goodItemIds;
        }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized;
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
    }

    public static class StoreInfo
    {
        public static List<VirtualCurrencyPack> CurrencyPacks;
        internal static List<PurchasableVirtualItem> items;

        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
        {
            return items.First(i => ((PurchaseWithMarket)i.PurchaseType).MarketItem.ProductId == productId);
        }
    }

    public static class SoomlaStore
    {
        public static bool Initialized;

        // Loads the assets into StoreInfo once.
        public static void Initialize(IStoreAssets assets)
        {
            if (Initialized) return;
            StoreInfo.CurrencyPacks = assets.GetCurrencyPacks().ToList();
            // Only the goods and currency packs are kept, and the version, currencies and
            // categories the assets give are ignored, unlike Soomla, which stores all of them.
            StoreInfo.items = assets.GetGoods().Concat<PurchasableVirtualItem>(StoreInfo.CurrencyPacks).ToList();
            Initialized = true;
            StoreEvents.OnSoomlaStoreInitialized?.Invoke();
        }
    }

    public static class StoreInventory
    {
        static void SetBalance(string itemId, int balance)
        {
            PlayerPrefs.SetInt("balance." + itemId, balance);
            PlayerPrefs.Save();
        }

        public static int GetItemBalance(string itemId) { return PlayerPrefs.GetInt("balance." + itemId, 0); }
        public static void GiveItem(string itemId, int amount) { SetBalance(itemId, GetItemBalance(itemId) + amount); }
        public static void TakeItem(string itemId, int amount) { SetBalance(itemId, GetItemBalance(itemId) - amount); }

        // A market purchase: unless the billing pays, nothing is given and no event is raised.
        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item = StoreInfo.items.First(i => i.ItemId == itemId);
            // Soomla hands the purchase to the market's billing, while here it goes through only
            // when Billing.Paid is set, so by default a purchase changes nothing.
            if (!Billing.Paid)
            {
                Debug.Log("[Store] " + itemId + ": the billing answered unpaid");
                return;
            }
            if (item is VirtualCurrencyPack pack) GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
            else SetBalance(itemId, 1);
            Debug.Log("[Store] " + itemId + ": paid");
            StoreEvents.OnMarketPurchase?.Invoke(item, "", new Dictionary<string, string>());
        }
    }
}
