/*
 * A store dialog that lists coin packs. Once Soomla is initialized, started here with CoinsAsset
 * if needed, it builds one IAPEntry row per pack, sorted by coin amount, each with its market
 * price and a buy button. startCredits is a local copy of the player's credits: it is reloaded
 * when the dialog opens and raised by each pack bought, so the labels update without reading
 * DataManager again. Showing the dialog also sets the no-ads text and the promo banner.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;
using UnityEngine.UI;

public class IAPDialog : MainDialog
{
    [SerializeField]
    private GameObject iapItemsContainer;
    [SerializeField]
    private Text textNoMoreAds;
    [SerializeField]
    private GameObject creditsGameObject;
    [SerializeField]
    private Text creditsText;
    [SerializeField]
    private IAPBanner promoBanner;
    [SerializeField]
    private GameObject iapEntry;
	[SerializeField]
	Text mapCreditsText;

    /// <summary>
    /// A worked example: with 120 credits, buying the 50-coin pack shows 170.
    /// </summary>
    int startCredits;

    /// <summary>
    /// After sorting, the index bound to each buy button refers to this order.
    /// </summary>
    List<VirtualCurrencyPack> currencyList;
    private void Start()
    {
        if (SoomlaStore.Initialized)
        {
            onSoomlaStoreInitialized();
        }
    }

    void OnEnable()
    {
        
        if (!SoomlaStore.Initialized)
        {
            // Initialization runs only once. The init event is subscribed only in that case, and
            // Start covers a store that is already initialized.
            SoomlaStore.Initialize(new CoinsAsset());
            StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
        }
        StoreEvents.OnMarketPurchase += onMarketPurchase;
    }

    void OnDisable()
    {
        StoreEvents.OnSoomlaStoreInitialized -= onSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
    }

    public void onSoomlaStoreInitialized()
    {
        startCredits = DataManager.Instance.PlayerData.Credits;
        creditsText.text = DataManager.Instance.PlayerData.Credits + string.Empty;

        // Sorting by amount ascending gives 10, 50, 100, 150, 200, 250, 500, 1000 for the packs
        // defined in CoinsAsset.
        currencyList = StoreInfo.CurrencyPacks;
        currencyList.Sort(delegate (VirtualCurrencyPack p1, VirtualCurrencyPack p2)
        {
            return p1.CurrencyAmount.CompareTo(p2.CurrencyAmount);
        });

        for (int i = 0; i < currencyList.Count; i++)
        {
            // Each row is a copy of the iapEntry template, activated and placed under
            // iapItemsContainer.
            GameObject entry = Instantiate(iapEntry);

            entry.SetActive(true);
            IAPEntry scriptEntry = entry.GetComponent<IAPEntry>();

            VirtualCurrencyPack v = currencyList[i];
            MarketItem m = ((PurchaseWithMarket)v.PurchaseType).MarketItem;
            scriptEntry.SetPriceText(m.MarketPriceAndCurrency + string.Empty);
            scriptEntry.SetTitleText("X " + v.CurrencyAmount);
            // A per-iteration copy is needed because a lambda that captured i would see its final
            // value, currencyList.Count, for every button.
            int tempIndex = i;
            scriptEntry.buyButton.onClick.AddListener(() =>
            {
                OnItemBuyClicked(tempIndex);
            });

            entry.transform.SetParent(iapItemsContainer.transform, true);
            // The scale is reset because SetParent with worldPositionStays true would otherwise
            // keep a scale adjusted for the container.
            entry.transform.localScale = new Vector3(1, 1, 1);
        }

    }

    public override void ShowDialog()
    {
        // Returning early when the dialog is already active keeps MainDialog._DIALOG_COUNT from
        // being incremented twice.
        if (gameObject.activeInHierarchy)
        {
            return;
        }
        base.ShowDialog();
        creditsGameObject.SetActive(true);
        startCredits = DataManager.Instance.PlayerData.Credits;
        creditsText.text = DataManager.Instance.PlayerData.Credits + string.Empty;
        if (!DataManager.Instance.HasPro())
        {
            textNoMoreAds.gameObject.SetActive(true);
        }
        else
        {
            textNoMoreAds.gameObject.SetActive(false);
        }

        // The banner appears only when the player holds none of the no-ads good and a banner is
        // assigned.
        if (StoreInventory.GetItemBalance(CoinsAsset.NO_ADS_LTVG.ItemId) <= 0 && promoBanner != null)
        {
            promoBanner.ShowDialog();
        }

    }

    public override void DismissDialog()
    {
        base.DismissDialog();
        if (promoBanner != null)
        {
            promoBanner.DismissDialog();
        }
    }

    public void OnItemBuyClicked(int index)
    {
        StoreInventory.BuyItem(currencyList[index].ItemId);

    }

    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        if (pvi is VirtualCurrencyPack)
        {
            // Only currency packs change the shown credits. The map label mirrors the text when it
            // is assigned.
            startCredits += ((VirtualCurrencyPack)pvi).CurrencyAmount;
            creditsText.text = startCredits + string.Empty;
            if (mapCreditsText != null)
            {
                mapCreditsText.text = creditsText.text;
            }
        }

        // The no-ads text is hidden once the player has pro.
        if (DataManager.Instance.HasPro())
        {
            textNoMoreAds.gameObject.SetActive(false);
        }




    }
}
