// Stand-in for NGUI's UITweener: moves a value from its start to its end over duration seconds of real
// time, advanced each frame in Update, and switches itself off at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    float mDuration = 1f;
    float mFactor;
    float mDirection = 1f;
    bool mInitialised;

    // A tweener added without values starts and ends at the current value, so running it changes nothing.
    protected virtual void Awake()
    {
        if (mInitialised) return;
        mInitialised = true;
        SetStartToCurrentValue();
    }

    protected virtual void Update()
    {
        float step = mDuration > 0f ? Time.unscaledDeltaTime / mDuration : 1f;
        mFactor = Mathf.Clamp01(mFactor + step * mDirection);
        Sample(mFactor);
        if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f) enabled = false;
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mFactor = mDirection > 0f ? 0f : 1f;
        Sample(mFactor);
    }

    // Sets the value for a point of the tween, 0 at the start and 1 at the end; a tween whose start and end
    // are the same leaves the value alone.
    protected abstract void Sample(float factor);

    // Makes from and to the current value.
    protected abstract void SetStartToCurrentValue();

    // The tweener of type T on go (added when missing), set to run forward from the start over duration;
    // the caller sets from and to, then calls EndBegin.
    internal static T StartBegin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.Find<T>(go);
        if (comp == null) comp = go.AddComponent<T>();
        comp.mInitialised = true;
        comp.mDuration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.enabled = true;
        return comp;
    }

    // A tween of no duration jumps straight to its end.
    internal void EndBegin()
    {
        if (mDuration > 0f) return;
        mFactor = 1f;
        Sample(1f);
        enabled = false;
    }
}
