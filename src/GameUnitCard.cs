/*
 * A card effect that flies from a start point to a target. Awake turns AutoRelease off so the
 * FXData timer never hides it, and Play runs a tween sequence, then invokes the callback; with no
 * target set, Play does nothing and the callback never fires.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

using Candlelight;
using Random = UnityEngine.Random;

public class GameUnitCard : FXData
{
    public enum CardType
    {
        NORMAL,
        SPECAIL,
    }

    public CardType cardType;
    public Transform targetTransform;
    public Vector3 from = Vector3.zero;

    public float duration;

    void Awake()
    {
        AutoRelease = false;
    }

    public void Play(TweenDelegate.TweenCallback calbck)
    {
        if (targetTransform != null)
        {
            transform.position = from;

            Vector3 dirVec = targetTransform.position - from;

            // Waypoints sit at 10%, 30% and 60% of the way, pushed sideways along (dirVec.y,
            // -dirVec.x); from (0,0,0) to (10,0,0) they are (1,-1,0), (3, between -1.5 and -2.25,
            // 0) and (6,-1,0).
            Vector3[] axisPathArray =
            {
                from + dirVec * 0.1f + new Vector3(dirVec.y, -dirVec.x, dirVec.z) * 0.1f,
                from + dirVec * 0.3f + new Vector3(dirVec.y, -dirVec.x, dirVec.z) * 0.15f * Random.Range(1f, 1.5f),
                from + dirVec * 0.6f + new Vector3(dirVec.y, -dirVec.x, dirVec.z) * 0.1f,
                targetTransform.position
            };

            Sequence seq = new Sequence();
            // Lifts the card 30 units, then tweens it back relatively with a bounce over 1.5 s; a
            // 0.2 s pause and the 0.8 s curved flight follow, 2.5 s in all.
            transform.localPosition += new Vector3(0f, 30f, 0f);
            seq.Append(HOTween.To(transform, 1.5f, new TweenParms().Prop("localPosition", new Vector3(0f, -30f, 0f), true).Ease(EaseType.EaseOutBounce)));
            seq.AppendInterval(0.2f);
            seq.Append(HOTween.To(transform, 0.8f, new TweenParms().Prop("position", new PlugVector3Path(axisPathArray, EaseType.EaseInCirc, PathType.Curved))));
            seq.AppendCallback(delegate
            {
                calbck();
            });
            seq.Play();
        }
    }
}
