/*
 * Shows battle teams and their totals with NGUI. Two components show a team as a row of unit
 * slots, four in one and three in the other, and report slot taps to a listener as the team and
 * the slot's position. A third component adds up the team's HP and its attack for each attribute,
 * then animates the labels with counters. The slot rows find or create their slots first and are
 * filled later by SetTeamUnit. The stats component keeps the last attack totals so the next update
 * animates from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITeamSetIcon : MonoBehaviour {
    private UIUnitSlot[] arrUnitSlot;
    private BattleTeam battleTeam;

    public Action<BattleTeam, int> onClickUnitIcon;

    private void Awake() {
        InitUI();
    }

    void InitUI() {
        // The null check means the slots are built only once. That is why SetTeamUnit can call
        // InitUI safely, even before Awake has run on an object that is still inactive.
        if( arrUnitSlot != null ) return;

        arrUnitSlot = new UIUnitSlot[4];
        GameObject reuseGameObject = ResourceHelper.LoadPrefab( "prefabs/Unit/ui_unit_slot" );
        Transform unitGroup = transform.Find( "ui_unit_group" );
        GameObject gameObject = unitGroup.gameObject;
        for( int ii = 0; ii < arrUnitSlot.Length; ii++ ) {
            string groupName = string.Format( "ui_unit_slot_{0:00}", ii );
            Transform tr = unitGroup.Find( groupName );
            // If the hierarchy has no child with that name, a slot is created from the prefab. It
            // gets a UIDragScrollView so that dragging on it still scrolls the enclosing list.
            if( tr == null ) {
                arrUnitSlot[ii] = NGUITools.AddChild( gameObject, reuseGameObject ).GetComponent<UIUnitSlot>();
                arrUnitSlot[ii].gameObject.AddComponent<UIDragScrollView>();
            } else {
                arrUnitSlot[ii] = tr.GetComponent<UIUnitSlot>();
            }
            arrUnitSlot[ii].name = groupName;
            arrUnitSlot[ii].onClick = OnClickUnitIcon;
            arrUnitSlot[ii].onLongClick = OnLongClickUnitIcon;
            // Places the slots 145 apart: index 0 at -220, 1 at -75, 2 at 70, 3 at 215.
            arrUnitSlot[ii].transform.localPosition = new Vector3( ii * 145 - 220, 0 );
        }
    }

    public void SetTeamUnit( BattleTeam battleTeam ) {
        InitUI();
        this.battleTeam = battleTeam;
        // A null team skips the refresh, so the slots keep showing the previous units. Clicks then
        // report a null team.
        if( battleTeam != null ) {
            for( int ii = 0; ii < arrUnitSlot.Length; ii++ ) {
                arrUnitSlot[ii].SetUserCharacter( battleTeam.GetUserCharacter( ii ), true );
            }
        }
    }

    private void OnClickUnitIcon( UIUnitSlot item ) {
        if( onClickUnitIcon == null ) return;

        // The slot's position is found by comparing references. If no handler is assigned, taps do
        // nothing.
        for( int ii = 0; ii < arrUnitSlot.Length; ii++ ) {
            if( arrUnitSlot[ii] == item ) {
                onClickUnitIcon( battleTeam, ii );
                break;
            }
        }
    }

    private void OnLongClickUnitIcon( UIUnitSlot item ) {
        // Empty slots open no detail view.
        if( item.userCharacter != null ) {
            item.ShowUnitDetail( false );
        }
    }
}

/// <summary>
/// Awake builds the three slots with no guard. SetTeamUnit called before Awake would reach null
/// array entries and throw NullReferenceException.
/// </summary>
public class UITeamSlotIcon : MonoBehaviour {
    private BattleTeam battleTeam;
    private UIUnitSlot[] arrUnitSlot = new UIUnitSlot[3];

    public Action<BattleTeam, int> onClickUnitIcon;

    //======================================================
    //  Unity Callback Event.
    //======================================================
    void Awake() {
        GameObject reuseGameObject = ResourceHelper.LoadPrefab( "prefabs/Unit/ui_unit_slot" );
        Transform unitGroup = transform.Find( "ui_unit_group" );
        GameObject gameObject = unitGroup.gameObject;
        for( int ii = 0; ii < arrUnitSlot.Length; ii++ ) {
            string groupName = string.Format( "ui_unit_slot_{0:00}", ii );
            Transform tr = unitGroup.Find( groupName );
            if( tr == null ) {
                arrUnitSlot[ii] = NGUITools.AddChild( gameObject, reuseGameObject ).GetComponent<UIUnitSlot>();
                arrUnitSlot[ii].gameObject.AddComponent<UIDragScrollView>();
            } else {
                arrUnitSlot[ii] = tr.GetComponent<UIUnitSlot>();
            }
            arrUnitSlot[ii].name = groupName;
            arrUnitSlot[ii].onClick = OnClickUnitIcon;
            arrUnitSlot[ii].onLongClick = OnLongClickUnitIcon;
            // Places the slots at -170, 0 and 170.
            arrUnitSlot[ii].transform.localPosition = new Vector3( ii * 170 - 170, 0 );
        }
    }


    //======================================================
    //  Public Method.
    //======================================================
    public void SetTeamUnit( BattleTeam battleTeam ) {
        this.battleTeam = battleTeam;
        if( battleTeam != null ) {
            for( int ii = 0; ii < arrUnitSlot.Length; ii++ ) {
                arrUnitSlot[ii].SetUserCharacter( battleTeam.GetUserCharacter( ii ), true );
            }
        }
    }


    //======================================================
    //  Private Method.
    //======================================================
    private void OnClickUnitIcon( UIUnitSlot item ) {
        if( onClickUnitIcon == null ) return;

        for( int ii = 0; ii < arrUnitSlot.Length; ii++ ) {
            if( arrUnitSlot[ii] == item ) {
                onClickUnitIcon( battleTeam, ii );
                break;
            }
        }
    }

    private void OnLongClickUnitIcon( UIUnitSlot item ) {
        // The touch sound plays on every long press, including presses on empty slots. The
        // four-slot row does not play it.
        Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
        if( item.userCharacter != null ) {
            item.ShowUnitDetail( false );
        }
    }
}

public class UITeamStatInfo : MonoBehaviour {
    private UILabel ui_total_hp;
    private HOTweenLabelCounter ui_totalCounter;

    /// <summary>
    /// There are four display slots for five attributes, so at most four attributes with attack
    /// above zero are shown.
    /// </summary>
    private UILabel[] ui_attak_value = new UILabel[4];
    private HOTweenLabelCounter[] ui_labelCounter = new HOTweenLabelCounter[4];
    private UISprite[] ui_attak_icon = new UISprite[4];

    //各属性の攻撃力を保管しておく 
    [SerializeField]
    int[] Backup_Attack_Property = new int[5];

    //======================================================
    //  Unity Callback Event.
    //======================================================
    public static GameObject LoadPrefab() {
        GameObject gameObject = ResourceHelper.LoadPrefab( "prefabs/GNBSingle/ui_team_stats" );
        gameObject.name = "ui_team_stats";
        return gameObject;
    }

    private void Awake() {

        string attackString = Singleton<DataManager>.Instance.GetGameText( "text_attack" );

        Transform tr = transform;
        ui_total_hp = tr.FindChild( "ui_total_hp" ).GetComponent<UILabel>();
        ui_totalCounter = ui_total_hp.GetComponent<HOTweenLabelCounter>();
        for( int ii = 0; ii < ui_attak_icon.Length; ii++ ) {
            ui_attak_icon[ii] = tr.FindChild( string.Format( "ui_attack{0:00}", ii ) ).GetComponent<UISprite>();
            ui_attak_value[ii] = ui_attak_icon[ii].transform.FindChild( "attack" ).GetComponent<UILabel>();
            ui_labelCounter[ii] = ui_attak_value[ii].GetComponent<HOTweenLabelCounter>();
            //属性ごとの攻撃ラベルの取得
            UILabel ui_label = ui_attak_icon[ii].transform.FindChild( "text" ).GetComponent<UILabel>();
            ui_label.text = attackString;
        }

        // Zeroing the backup means the first SetTeamStats counts each attribute up from 0,
        // whatever value was serialized.
        for( int ii = 0; ii < Backup_Attack_Property.Length; ii++ ) {
            Backup_Attack_Property[ii] = 0;
        }
    }

    //======================================================
    //  Utility Method.
    //======================================================
    public void SetTeamStats( List<UserCharacter> teamList ) {
        int hp = 0;
        int[] property = new int[5];
        if( teamList != null ) {
            for( int jj = teamList.Count, ii = 0; ii < jj; ii++ ) {
                UserCharacter user = teamList[ii];
                // Null entries and entries whose index is 0 or less add nothing to the totals.
                if( user != null && user.index > 0 ) {
                    hp += user.hp;
                    // The property value must be 1 to 5, which maps to slots 0 to 4. Any other
                    // value throws IndexOutOfRangeException.
                    int index = ( int )user.property - 1;
                    property[index] += user.attack;
                }
            }
        }

        ui_total_hp.text = hp.ToString();
        // The HP counter starts from the total it last animated to.
        ui_totalCounter.from = ui_totalCounter.to;
        ui_totalCounter.to = hp;
        ui_totalCounter.Play();

        int count = 0; //表示数をカウントする
        for( int ii = 0; ii < property.Length; ii++ ) {
            if( property[ii] > 0 && count < ui_attak_icon.Length ) {
                ui_attak_icon[count].gameObject.SetActive( true );
                ui_attak_value[count].text = property[ii].ToString();
                if( ii == 0 ) {
                    ui_attak_icon[count].spriteName = "s_fire";
                } else if( ii == 1 ) {
                    ui_attak_icon[count].spriteName = "s_water";
                } else if( ii == 2 ) {
                    ui_attak_icon[count].spriteName = "s_wind";
                } else if( ii == 3 ) {
                    ui_attak_icon[count].spriteName = "s_light";
                } else if( ii == 4 ) {
                    ui_attak_icon[count].spriteName = "s_dark";
                }
                // The start value is taken by attribute, not by icon. If the icon for an attribute
                // changes position, its count still starts from that attribute's previous total.
                ui_labelCounter[count].from = Backup_Attack_Property[ii];
                ui_labelCounter[count].to = property[ii];
                ui_labelCounter[count].Play();
                count++;
            }
        }

        for( int ii = count; ii < ui_attak_icon.Length; ii++ ) {
            ui_attak_icon[ii].gameObject.SetActive( false );
        }

        // Keeps the array so the next call starts its counters from these totals. Attributes not
        // shown are stored as 0.
        Backup_Attack_Property = property;
    }
}
