// Stand-in for the app store's billing service. Nothing is paid here: a purchase answers unpaid
// and a restore finds nothing, unless a test's own call has marked the product as owned.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Store
{
    static HashSet<string> owned = new HashSet<string>();

    public static void MarkOwnedForTest(string productId)
    {
        owned.Add(productId);
    }

    public static void Purchase(string productId, Action<bool> result)
    {
        bool paid = owned.Contains(productId);
        if (!paid)
            Debug.Log("Store: " + productId + " was not paid");
        result(paid);
    }

    public static void RestorePurchases(Action<string[]> result)
    {
        result(owned.ToArray());
    }
}
