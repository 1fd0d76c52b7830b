/*
 * Drives the lifetime of a pooled effect object. Update counts play time, and once it reaches
 * EndTime it deactivates the object. It then hands the object back to the FXManager that created
 * it, for reuse or destruction, or destroys it when no manager is attached. FXManager.ActivateFX
 * reactivates pooled instances through SetActive(true), which restarts the timer, and Kill takes
 * the same release path at once.
 */
using UnityEngine;

using Candlelight;

//
// FX 툴을 통해서 생성된 객체 및 자식 객체를 대상을 말합니다.
//
// 파티클류 FX 및 popup류 FX
//
public class FXData : MonoBehaviour {

    public enum FXType
    {
        GAME,
        NGUI,
    }
    [SerializeField]
    private FXData.FXType type;
    public FXType Type
    {
        get { return type; }
        set { type = value; }
    }

    [SerializeField]
    private bool autoRelease = true;
    public bool AutoRelease
    {
        get { return autoRelease; }
        set { autoRelease = value; }
    }

    [SerializeField]
    private bool autoDestroy = false;
    public bool AutoDestroy
    {
        get { return autoDestroy; }
        set { autoDestroy = value; }
    }

    [SerializeField]
    private bool loop = false;
    public bool Loop
    {
        get { return loop; }
        set { loop = value; }
    }

    [SerializeField]
    [PropertyBackingField("Flame", typeof(RangeAttribute), 1f, 120f)]
    private int flame = 30;
    /// <summary>
    /// Changing the frame rate recomputes endTime from the stored EndFlame, so the end frame stays
    /// fixed and the duration in seconds changes; with Flame 30 and EndFlame 45, EndTime is 1.5.
    /// </summary>
    public int Flame
    {
        get { return flame; }
        set { flame = value; endTime = (float)endFlame / (float)flame; }
    }

    [SerializeField]
    [PropertyBackingField("EndTime", typeof(RangeAttribute), 0f, 100f)]
    private float endTime;
    /// <summary>
    /// Setting EndTime works the other way and rounds to a whole frame: EndTime 2 at Flame 30
    /// stores EndFlame 60.
    /// </summary>
    public float EndTime
    {
        get { return endTime; }
        set { endTime = value; endFlame = Mathf.RoundToInt(endTime * flame); }
    }

    [SerializeField]
    [PropertyBackingField("EndFlame", typeof(RangeAttribute), 0f, 3000f)]
    private int endFlame;
    public int EndFlame
    {
        get { return endFlame; }
        set { endFlame = value; endTime = (float)endFlame / (float)flame; }
    }

    public float currentTime;

    ///
    /// FXManager
    /// 
    public FXManager fxManager { get; set; }

    void Update()
    {
        // Looping effects and effects with AutoRelease off never time out here; they stay active
        // until Kill is called.
        if (autoRelease == true && loop == false)
        {
            // The check runs before the increment, so an EndTime of 0 releases the effect on its
            // first Update.
            if (currentTime >= endTime)
            {
                gameObject.SetActive(false);

                // Outside play mode the object is only deactivated, not pooled or destroyed.
                if (Application.isPlaying)
                {
                    // The Unity object test is false both for a null reference and for a manager
                    // that has been destroyed.
                    if (fxManager)
                    {
                        if (autoDestroy == true)
                        {
                            fxManager.AddDestroyFXData(this);
                        }
                        else
                        {
                            fxManager.AddDisabledFXData(this);
                        }
                    }
                    else
                    {
                        Destroy(this.gameObject);
                    }
                }
                return;
            }
            currentTime += Time.deltaTime;
        }
    }

    public void Reset()
    {
        currentTime = 0f;
    }

    public void SetActive(bool value)
    {
        if (value == true) Reset();

        gameObject.SetActive(value);
    }

    public void Kill()
    {
        gameObject.SetActive(false);

        if (Application.isPlaying)
        {
            if (fxManager)
            {
                if (autoDestroy == true)
                {
                    fxManager.AddDestroyFXData(this);
                }
                else
                {
                    fxManager.AddDisabledFXData(this);
                }
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }
}
