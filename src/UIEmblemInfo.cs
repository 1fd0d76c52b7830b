/*
 * Shows the emblem page for the team stored in AppManager.userEmblem: its emblem icon, its
 * description and a reusable scrolling list of its units grouped by grade. InitData builds level-1
 * characters of that team. InitEmblemUnitList splits them by grade, in the order N, R, SR, SSR,
 * into the flat EmblemUnitList. Each grade adds a null header entry followed by rows of at most
 * five units. The reuse grid draws a header cell or a unit row for each entry, and
 * ShowCollectionState styles each unit slot by whether the user's collection holds that unit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIEmblemInfo : UIGNBLayer
{
    UIGridReuse contents;

    GameObject prefabUnitSlot;
    GameObject prefabEmblemUnitSlot;

    /// <summary>
    /// All characters of the selected team, before they are split by grade.
    /// </summary>
    List<UserCharacter> AllTeamList;
    /// <summary>
    /// Rows for the grid. A null entry is a grade header whose grade is read from the entry after
    /// it. Every other entry holds one to five units.
    /// </summary>
    List<List<UserCharacter>> EmblemUnitList;

    // Use this for initialization
    void Awake()
    {
        var _transform = transform;
        contents = _transform.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

        prefabUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
        prefabEmblemUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_Unit");

        EmblemUnitList = new List<List<UserCharacter>>();

        var emblem_position = _transform.FindChild("emblem_position").gameObject;
        GameObject emblemIcon = NGUITools.AddChild(emblem_position, ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_icon"));

        // Awake already reads userEmblem, so the field must be set before this layer is created;
        // the icon click in UIEmblem does this.
        Singleton<DataManager>.Instance.EmblemObjectSetting(emblemIcon, Singleton<AppManager>.Instance.userEmblem.emblem_group, false);
        // Assigned in Awake because InitData, called from Start, writes description.text, and
        // Awake runs before Start.
        description = transform.FindChild("emblem_des").GetComponent<UILabel>();
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitle(Singleton<DataManager>.Instance.GetTeamDataById(Singleton<AppManager>.Instance.userEmblem.emblem_group).name, GNBTitleType.SubTitle);
        // InitData must run first because InitEmblemUnitList reads the AllTeamList it fills.
        InitData();

        InitEmblemUnitList();
    }

    UILabel description;

    void InitData()
    {
        // 해당 부대 유닛 정보 Data
        AllTeamList = new List<UserCharacter>();
        List<ExCharacterData> charList = Singleton<DataManager>.Instance.GetExCharacterList();

        for (int i = 0; i < charList.Count; i++)
        {
            if (charList[i].teamId == Singleton<AppManager>.Instance.userEmblem.emblem_group)
            {
                UserCharacter character = new UserCharacter(charList[i]);
                character.SetCollectionState();
                character.level = 1;
                AllTeamList.Add(character);
            }
        }

        // 엠블렘 설명
        ExTeamData teamData = Singleton<DataManager>.Instance.GetTeamDataById(Singleton<AppManager>.Instance.userEmblem.emblem_group);
        description.text = teamData.description;
    }

    void InitEmblemUnitList()
    {
        // A team with no characters leaves the grid uninitialised, so InitGrid is never called.
        if (AllTeamList.Count > 0)
        {
            // Only grades that have units get a header and rows. A team with N and SR units but no
            // R units shows two groups.
            List<UserCharacter> teamList = new List<UserCharacter>(AllTeamList.Where(a => a.grade == CharacterGrade.N));
            if (teamList.Count > 0)
            {
                // N 계급 엠블렘 정보 세팅
                SetEmblemUnit(teamList);
            }

            teamList = new List<UserCharacter>(AllTeamList.Where(a => a.grade == CharacterGrade.R));
            if (teamList.Count > 0)
            {
                // R 계급 엠블렘 정보 세팅
                SetEmblemUnit(teamList);
            }

            teamList = new List<UserCharacter>(AllTeamList.Where(a => a.grade == CharacterGrade.SR));
            if (teamList.Count > 0)
            {
                // SR 계급 엠블렘 정보 세팅
                SetEmblemUnit(teamList);
            }

            teamList = new List<UserCharacter>(AllTeamList.Where(a => a.grade == CharacterGrade.SSR));
            if (teamList.Count > 0)
            {
                // SSR 계급 엠블렘 정보 세팅
                SetEmblemUnit(teamList);
            }

            LoadEmblemList();
        }
    }

    void LoadEmblemList()
    {
        // The grid asks OnMakeReuseCellList for each visible index and passes back a recycled cell
        // when it has one.
        contents.InitGrid(EmblemUnitList.Count, OnMakeReuseCellList);
    }

    /// <summary>
    /// A recycled cell may last have shown the other kind of row, so both the ui and info children
    /// are switched every time.
    /// </summary>
    protected virtual GameObject OnMakeReuseCellList(GameObject reuseCell, int index)
    {
        if (reuseCell == null)
        {
            reuseCell = UnityEngine.Object.Instantiate(prefabEmblemUnitSlot) as GameObject;
        }

        // A header is always followed by a non-empty row, because SetEmblemUnit only runs for
        // non-empty lists. That makes index + 1 and element [0] valid here.
        if (EmblemUnitList[index] == null)
        {
            reuseCell.transform.FindChild("ui").gameObject.SetActive(true);
            reuseCell.transform.FindChild("info").gameObject.SetActive(false);

            ExEmblemData emblem = Singleton<DataManager>.Instance.GetEmblemDataByTeamId(Singleton<AppManager>.Instance.userEmblem.emblem_group, EmblemUnitList[index + 1][0].grade);

            UILabel name = reuseCell.transform.FindChild("ui/label").GetComponent<UILabel>();
            name.text = emblem.SkillDescription;
            UISprite grade = reuseCell.transform.FindChild("ui/grade").GetComponent<UISprite>();
            grade.spriteName = SpriteNameHelper.GetGradeName(EmblemUnitList[index + 1][0].grade);
            grade.MakePixelPerfect();
        }
        else
        {
            reuseCell.transform.FindChild("ui").gameObject.SetActive(false);
            reuseCell.transform.FindChild("info").gameObject.SetActive(true);

            UIUnitSlot unitSlot = null;
            // Fills the slots Unit1 to Unit5 in order and stops at the first index past the row's
            // length. A row of 2 units fills Unit1 and Unit2.
            for (int i = 0; i < 5; i++)
            {
                if (EmblemUnitList[index].Count > i)
                {
                    Transform UnitTransform = reuseCell.transform.FindChild(string.Format("info/Unit{0}", i + 1));

                    // A slot object is created only once per Unit holder and is reused on later
                    // recycles of the cell.
                    if (UnitTransform.transform.childCount == 0)
                    {
                        GameObject unitObj = UnityEngine.Object.Instantiate(prefabUnitSlot) as GameObject;
                        // UIDragScrollView lets a drag that starts on a unit slot scroll the list.
                        unitObj.AddComponent<UIDragScrollView>();
                        unitObj.transform.parent = UnitTransform;
                        unitObj.transform.localPosition = Vector3.zero;
                        unitObj.transform.localScale = Vector3.one;
                        unitSlot = unitObj.GetComponent<UIUnitSlot>();
                    }
                    else
                    {
                        unitSlot = UnitTransform.GetChild(0).GetComponent<UIUnitSlot>();

                    }
                    unitSlot.infoType = UIUnitSlot.InfoType.No;
                    unitSlot.SetUserCharacter(EmblemUnitList[index][i], true);


                    // Runs after SetUserCharacter, since it reads unitSlot.userCharacter.char_id.
                    ShowCollectionState(unitSlot);
                }
                else
                    break;
            }
        }
        return reuseCell;
    }

    /// <summary>
    /// Appends a null header, then rows of five. For 12 units, loopNumber is 12 / 5 = 2, plus 1 for
    /// the remainder 2, which gives 3. The entries added are null, units 0-4, units 5-9 and units
    /// 10-11.
    /// </summary>
    void SetEmblemUnit(List<UserCharacter> _emblemList)
    {
        EmblemUnitList.Add(null);
        // 5명씩 분리
        var remainUnit = 0;
        var loopNumber = _emblemList.Count / 5;

        remainUnit = _emblemList.Count % 5;
        if (remainUnit > 0)
            loopNumber++;

        for (int i = 0; i < loopNumber; i++)
        {
            List<UserCharacter> unitList = new List<UserCharacter>();
            // The last row stops early at the end of the list, so it may hold fewer than five
            // units.
            for (int j = (5 * i); j < (5 * i) + 5; j++)
            {
                if (_emblemList.Count > j)
                {
                    unitList.Add(_emblemList[j]);
                }
                else
                {
                    break;
                }
            }
            EmblemUnitList.Add(unitList);
        }
    }

    /// <summary>
    /// Marks a unit slot by the user's collection; the unit book marks its slots the same way.
    /// </summary>
    public static void ShowCollectionState(UIUnitSlot unitSlot)
    {
        // The slot prefab must contain ui_slot_frame with ui_unit_icon and ui_grade beneath it.
        UISprite frameSprite = unitSlot.transform.FindChild("ui_slot_frame").GetComponent<UISprite>();

        UITexture unitSprite = frameSprite.transform.FindChild("ui_unit_icon").GetComponent<UITexture>();
        unitSprite.enabled = true;

        //Check Unit Has
        ApiCollectionData collection = Singleton<DataManager>.Instance.collectionList
            .Where(a => a.unit_table_index == unitSlot.userCharacter.char_id)
            .SingleOrDefault();

        // collection is null when no entry has this char_id. SingleOrDefault above throws instead
        // if two entries share one unit_table_index.
        if (collection != null)
        {
            unitSlot.isActived = true;
            // Click handlers are set only for units in the collection. Uncollected units have them
            // cleared below, so tapping them does nothing.
            unitSlot.onClick = OnClickUnitSlot;
            unitSlot.onLongClick = OnClickUnitSlot;

            // Only these two states change the icon color and frame. Any other unit_state keeps
            // whatever the slot already shows.
            switch (collection.unit_state)
            {
                case CollectionState.Experience:
                    // 도감에만 있음을 의미
                    unitSprite.color = new Color(0.5f, 0.5f, 0.5f);
                    // An Experience unit gets a sliced frame sized to 128x128, while a Get unit
                    // takes its frame sprite's own size through MakePixelPerfect.
                    frameSprite.type = UIBasicSprite.Type.Sliced;
                    frameSprite.spriteName = "btn_frame";
                    frameSprite.SetDimensions(128, 128);
                    break;
                case CollectionState.Get:
                    // default, 육성 가능한 유닛
                    unitSprite.color = new Color(1f, 1f, 1f);
                    frameSprite.spriteName = "unit book_frame";
                    frameSprite.MakePixelPerfect();
                    break;
            }
        }
        else
        {
            // Uncollected units hide the icon entirely, show the empty-frame sprite and gray the
            // info bar value.
            unitSprite.color = new Color(0.5f, 0.5f, 0.5f);
            unitSprite.enabled = false;

            unitSlot.isActived = false;
            unitSlot.onClick = null;
            unitSlot.onLongClick = null;

            frameSprite.spriteName = "unit book_none";
            frameSprite.color = Color.white;
            frameSprite.MakePixelPerfect();

            unitSlot.transform.FindChild("ui_slot_frame/ui_info_bar/value").GetComponent<UILabel>().color = Color.gray;
        }

        // The grade badge is hidden in every case.
        UISprite permissionSprite = frameSprite.transform.FindChild("ui_grade").GetComponent<UISprite>();
        permissionSprite.enabled = false;
    }

    /// <summary>
    /// Static so the static ShowCollectionState can assign it as a slot callback.
    /// </summary>
    static void OnClickUnitSlot(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // Shows detail only for slots that hold a character.
        if (item.userCharacter != null)
        {
            item.ShowUnitDetail(false);
        }
    }
}
