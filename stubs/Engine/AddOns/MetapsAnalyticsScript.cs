// Stand-in for the Metaps analytics add-on: the tracking calls NativeManager makes; nothing is sent.
public static class MetapsAnalyticsScript
{
    public static void TrackPurchase(string productId, double price, string currency) { }

    public static void TrackEvent(string category, string name, int value) { }
}
