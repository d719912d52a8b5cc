/*
 * A promo banner for the lifetime no-ads good: it shows the store price, buys the good on click
 * and plays "exit" after a market purchase. Store listeners are added in OnEnable and removed in
 * OnDisable. Start plays "enter" and fills in the price at once if the store is already
 * initialized, because that init event would have fired before this object listened.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using System.Collections.Generic;

public class IAPBanner : MonoBehaviour
{

    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text[] bonusesText;

    void OnEnable()
    {
        StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchase += onMarketPurchase;
    }

    void OnDisable()
    {
        StoreEvents.OnSoomlaStoreInitialized -= onSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
    }

    void Start()
    {
        Animator anim = GetComponent<Animator>();
        anim.SetTrigger("enter");
        if (SoomlaStore.Initialized)
        {
            onSoomlaStoreInitialized();
        }
    }

    public void onSoomlaStoreInitialized()
    {
        var v = StoreInfo.GetPurchasableItemWithProductId(CoinsAsset.NO_ADS_LIFETIME_PRODUCT_ID);
        MarketItem m = ((PurchaseWithMarket)v.PurchaseType).MarketItem;
        // The price comes from the market item of the product registered under
        // NO_ADS_LIFETIME_PRODUCT_ID in CoinsAsset and is shown in lower case.
        priceText.text = m.MarketPriceAndCurrency.ToLower();
    }

    public void ShowDialog()
    {
        // The object is activated before the trigger so the Animator can run.
        gameObject.SetActive(true);
        Animator anim = GetComponent<Animator>();
        anim.SetTrigger("enter");
    }

    public void DismissDialog()
    {
       
        Animator anim = GetComponent<Animator>();
        anim.SetTrigger("exit");
    }

    public void OnItemBuyClicked(int index)
    {
        StoreInventory.BuyItem(CoinsAsset.NO_ADS_LTVG.ItemId);
    }

    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
		// The handler removes itself, so it dismisses the banner at most once until OnEnable adds
		// it again.
		StoreEvents.OnMarketPurchase -= onMarketPurchase;
        DismissDialog();
    }

}
