// Stands in for the platform app store (billing): every purchase is answered unpaid unless a test set TestPays.
using System;
using UnityEngine;

public static class AppStore
{
    // Only a test's own call may make the store pay.
    public static bool TestPays { get; set; }

    public static void Purchase(string productName, Action<bool> onDone)
    {
        Debug.Log("AppStore: purchase of " + productName + (TestPays ? " paid" : " not paid"));
        if (onDone != null) onDone(TestPays);
    }
}
