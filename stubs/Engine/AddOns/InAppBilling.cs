// Stand-in for the device's in-app billing: the store (Google Play billing) behind the game's Android
// activity, which NativeManager reaches with MainActivity.Call("AndroidBuyItem", product id, payload).
// Nothing is paid: on a later frame the store answers each purchase unpaid, as the activity answers,
// with a message to NativeManager.OnEventMessage ("1000#0#0#": InAppPurchase, failed). Only a test's
// own call to PayNext makes the next answer paid.
using System.Collections.Generic;
using UnityEngine;

public class InAppBilling : MonoBehaviour
{
    const int InAppPurchase = 1000;

    /// The product ids the code asked the store for, in order.
    public static readonly List<string> Items = new List<string>();

    static string paidReceipt;

    string answer;

    /// For a test only: the next purchase answers paid, with this receipt (no '#' in it).
    public static void PayNext(string receipt) { paidReceipt = receipt; }

    internal static void BuyItem(string productId, string payload)
    {
        Items.Add(productId);
        InAppBilling store = new GameObject("InAppBilling").AddComponent<InAppBilling>();
        store.answer = InAppPurchase + (paidReceipt == null ? "#0#0#" : "#1#0#" + paidReceipt);
        paidReceipt = null;
        Debug.Log("InAppBilling " + productId + " (" + payload + "): " + store.answer);
    }

    void Start()
    {
        GameObject native = GameObject.Find("NativeManager");
        if (native != null) native.SendMessage("OnEventMessage", answer);
        Destroy(gameObject);
    }
}
