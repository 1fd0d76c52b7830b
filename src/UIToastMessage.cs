/*
 * Shows short text messages one at a time on a single shared popup, in order of arrival.
 * ShowMessage creates the instance on first use under a new NGUI UI root, appends the message and
 * tries to start it. While a tween is running, the new entry waits in toastDataList. Each message
 * fades in over 0.3 seconds, holds for its duration and fades out over 0.3 seconds.
 * OnCompleteToast then drops it and either starts the next message or hides the popup.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;


public class UIToastMessage : MonoBehaviour
{
    public enum AlignMode
    {
        Top = 0,
        Center,
        Bottom
    }

    public struct ToastData
    {
        public string message;
        public float duration;
        public AlignMode align;

        public ToastData(string msg, float duration, AlignMode align)
        {
            this.message = msg;
            this.duration = duration;
            this.align = align;
        }
    }

    private static UIToastMessage instance;

    private UIPanel ui_panel;
    private UILabel ui_message;
    private Tweener ui_tweener = null;
    private AlignMode align_mode;
    private List<ToastData> toastDataList = new List<ToastData>();

    public string message
    {
        get { return ui_message.text; }
        set { ui_message.text = value; }
    }

    public AlignMode alignMode
    {
        get { return align_mode; }
        set
        {
            align_mode = value;
            switch (align_mode)
            {
                case AlignMode.Top:
                    ui_message.transform.localPosition = new Vector3(0, 350);
                    break;
                case AlignMode.Center:
                    ui_message.transform.localPosition = Vector3.zero;
                    break;
                default:
                    ui_message.transform.localPosition = new Vector3(0, -350);
                    break;
            }
        }
    }

    public static UIToastMessage ShowMessage(string message, AlignMode align = AlignMode.Bottom, float duration = 2f)
    {
        if (instance == null)
        {
            GameObject prefab = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_toast_message");

            instance = NGUITools.AddChild(NGUITools.CreateUI(false, 8).gameObject, prefab).GetComponent<UIToastMessage>();
            instance.name = prefab.name;
        }

        // Duration is clamped to 1–5 seconds: 0.5 becomes 1 and 10 becomes 5.
        instance.toastDataList.Add(new ToastData(message, Mathf.Clamp(duration, 1f, 5f), align));
        instance.ShowToast();

        return instance;
    }

    /// <summary>
    /// A second copy destroys itself, so only the static instance keeps the queue; the panel starts
    /// fully transparent.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        ui_panel = GetComponent<UIPanel>();
        ui_message = transform.FindChild("ui_message").GetComponent<UILabel>();
        ui_panel.alpha = 0f;
    }

    void ShowToast()
    {
        if (toastDataList.Count > 0)
        {
            ToastMessageProc();
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void ToastMessageProc()
    {
        float tween_duration = 0.3f;
        // A non-null tweener means a message is still fading in, holding or fading out, so a new
        // entry waits for OnCompleteToast.
        if (ui_tweener != null)
        {
            return;
        }

        if (toastDataList.Count == 0)
        {
            ui_tweener = null;
            gameObject.SetActive(false);
            return;
        }

        var toastData = toastDataList[0];
        message = toastData.message;
        alignMode = toastData.align;
        ui_panel.alpha = 0;
        gameObject.SetActive(true);

        TweenParms param = new TweenParms();
        param.Prop("alpha", 1f);
        // The fade-out is chained from the fade-in's completion, with the message's duration as
        // its delay. ui_tweener is replaced, so the busy check stays true throughout.
        param.OnComplete(() =>
        {
            ui_tweener = null;
            param = new TweenParms();
            param.Prop("alpha", 0f);
            param.Delay(toastData.duration);
            param.OnComplete(OnCompleteToast);
            ui_tweener = HOTween.To(ui_panel, tween_duration, param);
        });
        ui_tweener = HOTween.To(ui_panel, tween_duration, param);
    }

    void OnCompleteToast()
    {
        ui_tweener = null;

        // The head is removed only after its fade-out, so index 0 is always the message being
        // shown.
        toastDataList.RemoveAt(0);
        if (toastDataList.Count > 0)
        {
            ToastMessageProc();
            return;
        }

        gameObject.SetActive(false);
    }
}
