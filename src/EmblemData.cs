/*
 * Carries one emblem's data on a list icon and hands the icon's click, with itself, to the onClick
 * callback.
 */
using System;
using UnityEngine;

public class EmblemData : MonoBehaviour
{
    UIButton button;
    public Action<EmblemData> onClick;
    
    public ApiEquipEmblem SelectEmblemData;
    void Awake()
    {
        button = GetComponent<UIButton>();
    }

    void OnClick()
    {
        if (onClick == null)
            return;

        onClick(this);
    }
}
