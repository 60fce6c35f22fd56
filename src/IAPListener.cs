/*
 * Handles in-app purchase callbacks by setting the unlocked flag of matching composite data
 * proxies. Both proxy lists are loaded from Resources on first use and cached statically; an empty
 * result is reloaded on the next access. DoItemBought matches the bought ID against the prefix
 * plus each proxy's Id string. AllUnlocked decides whether the starter UI is hidden when the store
 * UI is toggled.
 */
using System;
using System.Linq;
using UnityEngine;
using DRATEREX.IAP;
using ModestTree;
using System.Collections.Generic;

public class IAPListener : IIAPListener
{
    #region IAPListener implementation

    public const string DPIAPItemIDPrefix = "com.zenletix.restaurant3.";

    private static List<DataProxy> dataProxies;
    public static List<DataProxy> DataProxies
    {
        get
        {
            if (dataProxies == null || dataProxies.Count <= 0)
                dataProxies = Resources.LoadAll<DataProxy>("DataProxies").ToList();
            return dataProxies;
        }
    }

    private static List<DataProxy> compositeDataProxies;
    public static List<DataProxy> CompositeDataProxies
    {
        get
        {
            if (compositeDataProxies == null || compositeDataProxies.Count <= 0)
                compositeDataProxies = Resources.LoadAll<DataProxy>("CompositeDataProxies").ToList();
            return compositeDataProxies;
        }
    }

    public static bool AllUnlocked
    {
        get 
        {
            // Skips both theme bundle Ids, so owning every other composite counts as all unlocked;
            // an empty list gives true.
            return CompositeDataProxies.Where(dp => dp.Id != Id.themebundle_all01 && dp.Id != Id.themebundle_all02).All(dp => dp.HasUnlocked.Value); 
        }
    }

    public static bool AnyUnlocked
    {
        get 
        {
            return CompositeDataProxies.Any(dp => dp.HasUnlocked.Value); 
        }
    }

    public void DoSetupCompleted() { }

    public void DoToggleStoreUI(bool isOpen)
    {
        if (IAPListener.AllUnlocked)
            IAP.HideStarterUI();
    }

    public void DoItemBought(string ID)
    {
        DRATEREX.Base.DPLogger.Log(typeof(IAPListener).Name, "purchased item " + ID);
        // For example, a proxy with Id recipe_pizza matches the prefix followed by "recipe_pizza".
        // Every proxy sharing that Id is unlocked.
        CompositeDataProxies.Where(compositeDataProxy => ID == DPIAPItemIDPrefix + compositeDataProxy.Id.AsString()).ForEach(compositeDataProxy => { compositeDataProxy.HasUnlocked.Value = true; });
    }
    #endregion
}
