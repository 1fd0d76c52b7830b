/*
 * A reusable unit card that shows a character's icon, grade frame, luck, a configurable stat bar
 * and several badges, and reports taps and long presses. Awake caches every child widget by path.
 * SetUserCharacter stores the character, and ApplyUintData redraws it, finishing with SetInfoType,
 * which fills the stat bar according to infoType. NGUI's OnPress, OnDrag and OnClick messages
 * drive a press timer in Update that fires onLongClick after longClickDuration. Slots come from
 * AddUnitSlot or from the static pool built by Initialize, and the pool's callback runs Reset to
 * clear handlers, badges and added components. Destroying or freeing a slot is also reported to
 * UnitSlotManager.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class UIUnitSlot : MonoBehaviour
{
    /// <summary>
    /// SetInfoType reads this value. None hides the bar. Attack, HP and Speed show that stat. No,
    /// Element, Grade, Mutation and Team all show the index. Level, Class and any other value fall
    /// through to the level display.
    /// </summary>
    public enum InfoType
    {
        No = 0,// 번호
        Element,// 속성
        Grade,// 등급
        None,
        Level,
        Attack,
        HP,
        Speed,
        Team,
        Class,
        Mutation,
    }

    public const string PrefabUnitSlot = "prefabs/Unit/ui_unit_slot";
    /// <summary>
    /// Measured in seconds of Time.realtimeSinceStartup, so the time scale does not affect it.
    /// </summary>
    public const float longClickDuration = 0.7f;

    /// <summary>
    /// Stays null until Initialize has been called.
    /// </summary>
    public static GameObjectPool<UIUnitSlot> unitSlotPool;
    
    public Transform transRoot;
    private Transform transFrame;

    // Unit Info
    private UITexture ui_unit_icon;
    private UISprite ui_slot_frame;
    private UISprite ui_slot_empty;
    private UISprite ui_grade;
    private UISprite ui_property;
    private UILabel ui_luck;
    private UILabel ui_addluck;

    // Stat Info
    private GameObject ui_info_bar;
    private UILabel ui_info_type;
    /// <summary>
    /// Holds the type label's prefab text, captured in Awake. The Level display restores it after
    /// the index display has replaced it with "No.".
    /// </summary>
    private string ui_info_type_text;
    private UILabel ui_info_value;
    /// <summary>
    /// SetInfoType turns this on only when the level reaches the current cap. The isSlotEnabled
    /// setter swaps its from/to colours.
    /// </summary>
    private TweenColor tweenColor;
    // ADDITIONAL ICON
    private GameObject ui_unlock;
    private UILabel ui_noti_num;        // 알림 숫자
    private GameObject ui_noti_used;    // 장착된
    private GameObject ui_noti_new;     // 새로운
    private GameObject ui_ban;
    private GameObject ui_same;
	
	// --------------------
	//  Frame State
	// --------------------
	bool isActive = true;
	/// <summary>
	/// Starts true to match the prefab's default look. The setter returns early when the value does
	/// not change, so only a real change recolours the widgets.
	/// </summary>
	bool isSlotEnable = true;
    bool isSelect;

    InfoType slotInfoType = InfoType.Level;
	UserCharacter userCharacterData;

    /// <summary>
    /// The time of the last press. Update compares the current real time against it to detect a
    /// long press.
    /// </summary>
    float lastPressTime;
    bool isPressed;

    /// <summary>
    /// -1 means the number badge is hidden. Reset writes the same value.
    /// </summary>
    int showNumber = -1;

    // Event
    public Action<UIUnitSlot> onClick;
    public Action<UIUnitSlot> onLongClick;

    /// <summary>
    /// Cached in Awake. OnDestroy and FreeUnitSlot skip the manager calls when it is null.
    /// </summary>
    UnitSlotManager unitSlotManager;
    
    public static void Initialize()
    {
        // The first delegate loads and instantiates the slot prefab. The second runs Reset, so a
        // slot passed to it loses its handlers, badges and extra components.
        unitSlotPool = new GameObjectPool<UIUnitSlot>(
            delegate () {
                GameObject prefab = ResourceHelper.LoadPrefab(PrefabUnitSlot);
                GameObject obj = (GameObject)Instantiate(prefab);
                return obj.GetComponent<UIUnitSlot>();
            },
            delegate (UIUnitSlot obj) {
                obj.Reset();
            },
            50, 10);
    }

    /// <summary>
    /// Returns the slot to a neutral state: handlers cleared, every badge hidden, touch on, not
    /// selected.
    /// </summary>
    public void Reset()
    {
        onClick = null;
        onLongClick = null;

        showTeamMember = false;
        showNewIcon = false;
        showBanIcon = false;
        showUnLockIcon = false;
        // This goes through SetIconNumber's instant path. It does nothing if the number is already
        // -1.
        showIconNumber = -1;
        showSameIcon = false;

        // Also sets isActive to true and restores the enabled white colours.
        isTouchEnabled = true;
        isSelected = false;

        // Destroys every MonoBehaviour on this object except this slot and UISprite components.
        // Unity carries out Destroy at the end of the frame.
        MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (!(behaviours[i] is UIUnitSlot) && !(behaviours[i] is UISprite))
            {
                Destroy(behaviours[i]);
            }
        }     
    }

	public UserCharacter userCharacter {
		get{ return userCharacterData; }
	}

	/// <summary>
	/// False also greys the slot through isSlotEnabled, and OnClick ignores taps while the slot is
	/// inactive.
	/// </summary>
	public bool isActived {
		get { return isActive; }
		set {
			if (isActive == value) return;
			isActive = value;
			isSlotEnabled = isActive;
		}
	}

	/// <summary>
	/// Always reactivates the slot. With false, the slot turns grey but isActive stays true, so
	/// taps still reach onClick.
	/// </summary>
	public bool isTouchEnabled {
		set {
			isActive = true;
			isSlotEnabled = value;
		}
	}
	
	/// <summary>
	/// Recolours every frame widget to white or grey, including inactive ones. It also switches the
	/// level-flash tween colours to match. Widgets named "ui_unlock" and "type" are skipped; "type"
	/// gets its own blue shade set here instead.
	/// </summary>
	public bool isSlotEnabled {
		set {
			if (isSlotEnable == value) return;
			isSlotEnable = value;
			
			Color color;
			if (isSlotEnable) {
				tweenColor.from = Color.white;
				tweenColor.to = Color.red;
				color = Color.white;
				ui_info_type.color = new Color(0.000f,0.737f,0.941f);

			} else {
				tweenColor.from = Color.gray;
				tweenColor.to = new Color(0.5f, 0.0f, 0.0f);
				color = Color.gray;
				ui_info_type.color = new Color(0.000f,0.368f,0.470f);
			}
			
			UIWidget[] widgets = transFrame.GetComponentsInChildren<UIWidget>(true);
			if (widgets == null) return;
			for (int i = 0; i < widgets.Length; i++) {
				if (widgets[i].name != "ui_unlock" && widgets[i].name != "type") {
					widgets[i].color = color;
				}
			}
		}
	}

    public bool isSelected {
        get { return isSelect; }
        set {
            isSelect = value;
        }
    }

    /// <summary>
    /// Setting this does not redraw anything. The new mode shows on the next ApplyUintData.
    /// </summary>
    public InfoType infoType {
        get { return slotInfoType; }
        set {
            slotInfoType = value;
        }
    }

    /// <summary>
    /// Maps a sort mode to the matching stat display. Any mode not listed falls back to Level. Like
    /// infoType, this takes effect on the next redraw.
    /// </summary>
    public UnitSortMode sortInfoType {
        set {
            switch (value)
            {
                case UnitSortMode.HP:
                    infoType = InfoType.HP;
                    break;
                case UnitSortMode.Attack:
                    infoType = InfoType.Attack;
                    break;
                case UnitSortMode.Speed:
                    infoType = InfoType.Speed;
                    break;
                case UnitSortMode.No:
                    infoType = InfoType.No;
                    break;
                default:
                    infoType = InfoType.Level;
                    break;
            }
        }
    }
    
    /// <summary>
    /// The setter always uses the instant, non-animated path of SetIconNumber.
    /// </summary>
    public int showIconNumber {
        get { return showNumber; }
        set {
			SetIconNumber(value);
		}
	}

    /// <summary>
    /// Relies on the number label's first child being its background sprite, which gets the same
    /// colour.
    /// </summary>
    public Color showIconNumberColor
    {
        set
        {
            ui_noti_num.color = value;
            ui_noti_num.transform.GetChild(0).GetComponent<UISprite>().color = value;
        }
    }

    /// <summary>
    /// These badge properties read and write the active state of the cached child objects directly.
    /// Reset turns them all off.
    /// </summary>
    public bool showTeamMember {
        get { return ui_noti_used.activeSelf; }
        set { ui_noti_used.SetActive(value); }
    }

    public bool showUnLockIcon {
        get { return ui_unlock.activeSelf; }
        set { ui_unlock.SetActive(value); }
    }

    public bool showNewIcon {
        get { return ui_noti_new.activeSelf; }
        set { ui_noti_new.SetActive(value); }
    }

    public bool showBanIcon {
        get { return ui_ban.activeSelf; }
        set { ui_ban.SetActive(value);}
    }

    public bool showSameIcon {
        get { return ui_same.activeSelf; }
        set { ui_same.SetActive(value); }
    }

    /// <summary>
    /// Every path below must exist in the prefab. A missing child makes FindChild return null, and
    /// the GetComponent call that follows throws.
    /// </summary>
    void Awake()
    {
        unitSlotManager = UnitSlotManager.Instance;

        transRoot = transform;
        transFrame = transRoot.FindChild ("ui_slot_frame");

        ui_slot_frame   = transFrame.GetComponent<UISprite>();
        ui_unit_icon    = transFrame.FindChild ("ui_unit_icon").GetComponent<UITexture>();

        ui_grade        = transFrame.FindChild ("ui_grade")     .GetComponent<UISprite>();
        ui_property     = transFrame.FindChild ("ui_property")  .GetComponent<UISprite>();
        ui_luck         = transFrame.FindChild ("ui_luck")      .GetComponent<UILabel>();
        // The luck label's first child is the label that SetLuckPoint uses for the added-luck
        // preview.
        ui_addluck      = ui_luck.transform.GetChild(0).GetComponent<UILabel>();

        ui_info_bar     = transFrame.FindChild ("ui_info_bar")     .gameObject;
        ui_info_type    = transFrame.FindChild ("ui_info_bar/type").GetComponent<UILabel>();
        // Captured before any info mode can change the label text.
        ui_info_type_text = ui_info_type.text;
        ui_info_value   = transFrame.FindChild ("ui_info_bar/value").GetComponent<UILabel>();
        tweenColor      = ui_info_value.GetComponent<TweenColor>();

        ui_unlock       = transFrame.FindChild ("ui_unlock").gameObject;

        ui_slot_empty   = transRoot .FindChild ("slot_empty").GetComponent<UISprite>();

        ui_noti_num     = transRoot .FindChild ("ui_noti_num") .GetComponent<UILabel>();
        ui_noti_used    = transRoot .FindChild ("ui_noti_used").gameObject;
        ui_noti_new     = transRoot .FindChild ("ui_noti_new") .gameObject;
        ui_ban          = transRoot .FindChild ("ui_ban").      gameObject;
        ui_same         = transRoot .FindChild ("ui_same").     gameObject;
    }

    /// <summary>
    /// Reports destruction so the manager can drop its record of this slot's transform.
    /// </summary>
    public void OnDestroy()
    {
        if (unitSlotManager != null)
        {
            unitSlotManager.DestoryUnitSlot(transRoot);
        }
    }

    /// <summary>
    /// Clears the handlers, then, only when a manager exists, keeps the first two MonoBehaviours in
    /// component order and destroys the rest before handing the transform back to the manager.
    /// </summary>
    public void FreeUnitSlot()
    {
        onClick = null;
        onLongClick = null;
        if (unitSlotManager != null)
        {
            MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
            for (int i = 2; i < behaviours.Length; i++)
            {
                Destroy(behaviours[i]);
            }   
            unitSlotManager.FreeUnitSlot(transRoot);
        }
    }

    /// <summary>
    /// Runs only while a press may become a long press. Once no press is active, the component
    /// disables itself until OnPress enables it again.
    /// </summary>
    void Update()
    {
        if (isPressed)
        {
            // Example: pressed at 10.00 s, then at 10.71 s the difference is 0.71, which is more
            // than 0.7. isPressed is cleared first, so the long click fires only once per press.
            if (Time.realtimeSinceStartup - lastPressTime > longClickDuration)
            {
                isPressed = false;
                OnLongClick();
            }
        }
        else
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Passing false stores the character without redrawing, so a caller can change infoType first
    /// and then call ApplyUintData once.
    /// </summary>
    public void SetUserCharacter(UserCharacter userCharacter, bool updateUI = true)
    {
        userCharacterData = userCharacter;
        if (updateUI)
        {
            ApplyUintData();
        }
    }

    public void ApplyUintData()
    {
        // With no character, the card shows the empty-slot look: a sliced material frame fixed at
        // 126×126 with all unit widgets hidden.
        if (userCharacterData == null)
        {
            ui_unit_icon.mainTexture = null;
            ui_unit_icon.gameObject.SetActive(false);
            ui_grade.gameObject.SetActive(false);
            ui_property.gameObject.SetActive(false);
            ui_luck.gameObject.SetActive(false);
            ui_info_bar.gameObject.SetActive(false);
            ui_unlock.SetActive(false);
            ui_slot_empty.gameObject.SetActive(true);
            ui_slot_frame.spriteName = "frame_material";
            ui_slot_frame.type = UIBasicSprite.Type.Sliced;
            ui_slot_frame.SetDimensions(126, 126);
            return;
        }

        ui_slot_empty.gameObject.SetActive(false);
        ui_unit_icon.gameObject.SetActive(true);
        ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(userCharacterData.resIcon);
        // Only normal characters show a grade sprite. The frame sprite below still depends on the
        // grade for every type.
        if (userCharacterData.char_type == CharacterType.Normal)
        {
            ui_grade.gameObject.SetActive(true);
            ui_grade.spriteName = SpriteNameHelper.GetGradeName(userCharacter.grade);
            ui_grade.MakePixelPerfect();
        }
        else
        {
            ui_grade.gameObject.SetActive(false);
        }

        ui_slot_frame.spriteName = SpriteNameHelper .GetSlotFlameName(userCharacter.grade);
        // Brings the frame back to its native sprite size after the empty state resized it.
        ui_slot_frame.MakePixelPerfect();
        
        ui_property.gameObject.SetActive(true);
        ui_property.spriteName = userCharacter.ResIconActiveSkill;


        // Luck shows only for normal characters with a positive value. A value of exactly 100
        // prints MAX; any other value prints with a plus sign, so 35 gives a green "+35".
        if (userCharacterData.luck_point > 0 && userCharacterData.char_type == CharacterType.Normal)
        {
            ui_luck.fontSize = 26;
            ui_luck.gameObject.SetActive(true);
            ui_addluck.gameObject.SetActive(false);
            if (userCharacterData.luck_point == 100)
            {
                ui_luck.text = "[A8FF00]MAX";
            }
            else
            {
                ui_luck.text = "[A8FF00]+" + userCharacterData.luck_point + "[-]";
            }
        }
        else
        {
            ui_luck.gameObject.SetActive(false);
        }

        SetInfoType();
    }

    /// <summary>
    /// Shows a luck preview: the main label shows "/max" and the child label shows the result,
    /// clamped. With luck 40, max 100 and add 70, it shows 100; with add -50, it shows 0. A
    /// character must already be set.
    /// </summary>
    public void SetLuckPoint(int addLuckPoint)
    {
        ui_luck.gameObject.SetActive(true);
        ui_luck.fontSize = 20;
        ui_luck.text = "[A8FF00]/" + userCharacterData.max_luck_point + "[-]";
        ui_addluck.gameObject.SetActive(true);
        ui_addluck.text = Mathf.Clamp(userCharacterData.luck_point + addLuckPoint, 0, userCharacterData.max_luck_point).ToString();
    }

   /// <summary>
   /// Does nothing if the number is unchanged. The instant path sets the text and shows the badge
   /// only for values above -1. The animated path first stops any scale tween on the badge, then
   /// either scales it up to 1 or shrinks it to 0 and hides it.
   /// </summary>
   public void SetIconNumber (int number, bool is_force = true)
	{
        if (showNumber == number) return;
        showNumber = number;

        if (is_force) {
            ui_noti_num.text = showNumber.ToString();
            ui_noti_num.gameObject.SetActive (showNumber > -1);
            return;
        }

        HOTween.Kill(ui_noti_num.transform);
        if (showNumber > -1)
        {
            ui_noti_num.text = showNumber.ToString();
            ui_noti_num.gameObject.SetActive(true);
            HOTween.To(ui_noti_num.transform, 0.2f, new TweenParms()
                .Prop("localScale", Vector3.one)
                .Ease(EaseType.EaseOutBack));
        }
        else
        {
            HOTween.To(ui_noti_num.transform, 0.2f, new TweenParms()
                .Prop("localScale", Vector3.zero)
                .Ease(EaseType.EaseInBack)
                .OnComplete( () => {
                    // Runs when the tween finishes, so it reads the value of showNumber at that
                    // moment.
                    ui_noti_num.text = showNumber.ToString();
                    ui_noti_num.gameObject.SetActive(false);
                }));
        }
	}
	
	/// <summary>
	/// NGUI sends this message on a tap. Inactive slots and slots without a handler ignore it.
	/// </summary>
	private void OnClick()
	{
        if (!isActived) return;
        if (onClick == null) return;
		onClick (this);
    }

    /// <summary>
    /// Enabling the component starts the Update polling. A release disables it on the next Update.
    /// </summary>
    private void OnPress(bool pressed)
    {
        enabled = pressed;
        isPressed = pressed;
        lastPressTime = Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// Any drag cancels the pending long press, so scrolling a list does not open it.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        isPressed = false;
    }

    private void OnLongClick ()
	{
        // Sends a release to every component on this object, which resets this slot's own press
        // state and ends press handling elsewhere on the object.
        SendMessage("OnPress", false);
        if (onLongClick == null) return;
        onLongClick (this);
    }

    private void SetInfoType ()
	{
        // The level-flash tween and value colour are reset first, so a previous mode's highlight
        // does not carry over.
        tweenColor.enabled = false;
        // The value label takes the frame's current colour, which isSlotEnabled set to white or
        // grey.
        ui_info_value.color = ui_slot_frame.color;

        if (slotInfoType == InfoType.None) {
            ui_info_bar.gameObject.SetActive (false);
            return;	
        }

        ui_info_bar.gameObject.SetActive (true);
        // The stat modes hide the type label and centre the value, using N0 digit grouping, so
        // 12345 shows as "12,345" in cultures that use commas.
        if (slotInfoType == InfoType.Attack) {
            ui_info_type.enabled = false;
            ui_info_value.alignment = NGUIText.Alignment.Center;
            ui_info_value.text = string.Format ("{0:N0}", userCharacterData.attack);
            return;
        }

        if (slotInfoType == InfoType.HP)
        {
            ui_info_type.enabled = false;
            ui_info_value.alignment = NGUIText.Alignment.Center;
            ui_info_value.text = string.Format("{0:N0}", userCharacterData.hp);
            return;
        }

        if (slotInfoType == InfoType.Speed)
        {
            ui_info_type.enabled = false;
            ui_info_value.alignment = NGUIText.Alignment.Center;
            // The Speed mode shows attackDistance followed by "m".
            ui_info_value.text = string.Format("{0:N0}m", userCharacterData.attackDistance);
            return;
        }

        // Five modes share the index display through SortInfoNo.
        if (slotInfoType == InfoType.No)
        {
            SortInfoNo();
            return;
        }

        if (slotInfoType == InfoType.Element)
        {
            SortInfoNo();
            return;
        }

        if (slotInfoType == InfoType.Grade)
        {
            SortInfoNo();
            return;
        }

        if (slotInfoType == InfoType.Mutation)
        {
            SortInfoNo();
            return;
        }

        if (slotInfoType == InfoType.Team)
        {
            SortInfoNo();
            return;
        }


        // Level mode, also reached by Class and any unhandled value. It restores the type label
        // text saved in Awake.
        ui_info_type.enabled = true;
        ui_info_type.text = ui_info_type_text;
        ui_info_value.alignment = NGUIText.Alignment.Right;
        ui_info_value.text = string.Format ("{0:N0}", userCharacterData.level);
        if (userCharacter.char_type == CharacterType.Normal)
        {
            // A normal unit that is at its overall maximum shows MAX. A unit that is only at its
            // current cap keeps the number and turns on the colour flash.
            if (userCharacter.GetUnitMaxLevel())
            {
                ui_info_value.text = "MAX";
            }
            else if (userCharacter.IsMaxLevel())
            {
                tweenColor.enabled = true;
            }
        }
        else
        {
            // Non-normal characters always show MAX instead of a level.
            ui_info_value.text = "MAX";
        }
    }
    
    void SortInfoNo()
    {
        ui_info_type.enabled = true;
        ui_info_type.text = "No.";
        ui_info_value.alignment = NGUIText.Alignment.Right;
        // The index is padded to at least three digits, so 7 shows as "007" and 1234 stays "1234".
        ui_info_value.text = string.Format("{0:000}", userCharacterData.index);
    }

    /// <summary>
    /// Opens the detail popup with an OK button. The popup's message handler pops it again. Nothing
    /// happens when no character is set.
    /// </summary>
    public void ShowUnitDetail(bool showbtnlock = false)
    {
        if (userCharacter != null)
        {
            UIPopupUnitDetail popupDetail = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
            popupDetail.SetButtonType(UIPopupButtonType.Ok);
            popupDetail.userCharacter = userCharacter;
            popupDetail.ShowBtnLock = showbtnlock;
            popupDetail.onPopupMessage = 
                delegate (UIPopupBase popupBase)
                {
                    UIPopupBase.Pop(popupBase);
                };
        }
    }

    public void CheckMaxLevel()
    {
        // For a unit below its cap, this restyles both labels with fixed positions and sizes to
        // show "current/cap" with the level in red, for example 12/30. SetInfoType does not undo
        // these pivot, size and position changes.
        if (userCharacter != null && !userCharacter.IsMaxLevel())
        {
            ui_info_value.pivot = UIWidget.Pivot.Right;
            ui_info_value.fontSize = 24;
            ui_info_value.transform.localPosition = new Vector3(55, -2);
            ui_info_value.text = string.Format ("[ff0000]{0}[-]/{1}", userCharacter.level, userCharacter.GetCurrentMaxLevel() );
            ui_info_type.pivot = UIWidget.Pivot.Left;
            ui_info_type.fontSize = 20;
            ui_info_type.transform.localPosition = new Vector3(-55, -2);
        }
    }

    /// <summary>
    /// Creates a slot outside the pool and resets its local transform under the given parent.
    /// </summary>
    public static UIUnitSlot AddUnitSlot(Transform parent)
    {
        GameObject obj = ResourceHelper.LoadPrefab(PrefabUnitSlot);
        GameObject unitSlot = (GameObject)Instantiate(obj);
        Transform tf = unitSlot.transform;
        tf.parent = parent;
        tf.localPosition = Vector3.zero;
        tf.localRotation = Quaternion.identity;
        tf.localScale = Vector3.one;
        return unitSlot.GetComponent<UIUnitSlot>();
    }
}
