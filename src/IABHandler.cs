/*
 * A singleton that lasts across scenes and holds the ad script and the Google Analytics wrapper.
 * The first instance keeps itself, takes the AdsScript from its own GameObject and logs the
 * "MainMenu" screen; any later copy destroys its GameObject. On Start it listens for market
 * purchases and loads ads for players without pro, waiting for DataManager setup if needed. Its
 * purchase handler grants pro on the first purchase of any kind.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class IABHandler : MonoBehaviour
{


    /// <summary>
    /// Taken from the same GameObject in Awake.
    /// </summary>
    private AdsScript adsScript;

	/// <summary>
	/// Set in the inspector. Awake already logs through it, so it must be assigned.
	/// </summary>
	public GoogleAnalyticsV3 googleAnalytics;

    public GoogleAnalyticsV3 Analytics
    {
		get { return googleAnalytics; }
    }

    /// <summary>
    /// Set by the first Awake and stays null until then.
    /// </summary>
    private static IABHandler instance;
    public static IABHandler Instance
    {
        get
        {
            return instance;
        }
    }

    public AdsScript AdScript
    {
        get
        {
            return adsScript;
        }
    }

    void Awake()
    {



        if (instance == null)
        {
            instance = this;

            adsScript = GetComponent<AdsScript>();

            DontDestroyOnLoad(gameObject);

            Analytics.LogScreen("MainMenu");

        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        StoreEvents.OnMarketPurchase += onMarketPurchase;

        // Called directly rather than through a store event.
        onSoomlaStoreInitialized();
    }

    public void onSoomlaStoreInitialized()
    {
        // When DataManager is not set up yet, the pro check waits for OnSetupComplete so ads are
        // not loaded for a player who turns out to own pro.
        if (!DataManager.Instance.Initialized)
        {
            DataManager.Instance.OnSetupComplete += delegate ()
            {
                if (!DataManager.Instance.HasPro())
                {
                    adsScript.LoadAds();
                }
            };

        }
        else if (!DataManager.Instance.HasPro())
        {
            adsScript.LoadAds();
        }



    }

    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        // Every market purchase, coin packs included, grants pro. The guard keeps MakePro and the
        // ad clearing from running again.
        if (!DataManager.Instance.HasPro())
        {
            DataManager.Instance.MakePro();
            adsScript.clearAllAds();
        }

        Debug.Log(((PurchaseWithMarket)pvi.PurchaseType).MarketItem.ProductId + "::::::" + payload);
    }

    public void LogLevel(int episode, int level)
    {
        // The episode number is also sent as the event value.
        Analytics.LogEvent("Level", "Play", "Episode: " + episode + " Level: " + level, episode);
    }

    public void LogFacebook()
    {
        Analytics.LogEvent("Facebook", "Clicked", "Log in", 0);
    }

	public void LogScreen(string name)
    {
		Analytics.LogScreen(name);
    }

    public void CheckLoadInterstetial()
    {
        // An interstitial is loaded only for non-pro players with an ad script, and only when none
        // is loaded yet.
        if (!DataManager.Instance.HasPro() && Instance.AdScript != null)
        {
            if (!Instance.AdScript.IsInterstetialLoaded())
            {
                Instance.AdScript.LoadInterstetial();
            }
        }
    }
}
