// Stand-in for the unity-webview plugin's WebViewObject: it opens no web view; each URL it is given is recorded in Urls and logged.
// The device's back key, while the view shows, goes to the page, which answers "back".
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public static readonly List<string> Urls = new List<string>();

    Action<string> callback;
    bool visible;

    public Action onDestroy;

    public void Init(Action<string> cb)
    {
        callback = cb;
    }

    public void Init(string title, string bgColor, int fontSize, Action<string> cb)
    {
        callback = cb;
    }

    public void LoadURL(string url)
    {
        Urls.Add(url);
        Debug.Log("WebViewObject.LoadURL " + url);
    }

    public void ShowCloseButton(string buttonName) { }

    public void SetMargins(int left, int top, int right, int bottom) { }

    public void SetVisibility(bool visibility) { visible = visibility; }

    void Update()
    {
        if (visible && Input.GetKeyUp(KeyCode.Escape)) CallFromJS("back");
    }

    // What the page sends to the game (the plugin's JavaScript bridge), e.g. "close".
    public void CallFromJS(string message)
    {
        if (callback != null) callback(message);
    }

    void OnDestroy()
    {
        if (onDestroy != null) onDestroy();
    }
}
