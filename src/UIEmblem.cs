/*
 * Fills a scroll grid with one emblem icon per team whose id is below 90. Each icon's EmblemData
 * gets an ApiEquipEmblem with the team id as emblem group and a grade taken from the team's N
 * emblem. The grid is repositioned once after all icons are added. Clicking an icon stores its
 * ApiEquipEmblem in AppManager.userEmblem and opens the emblem info layer, which reads that field.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEmblem : UIGNBLayer
{
    UIGrid grid;
    GameObject emblemObj;

    void Awake()
    {
        var _transform = transform;

        grid = _transform.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGrid>();
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_emblem", GNBTitleType.SubTitle);

        List<ExTeamData> teamList = Singleton<DataManager>.Instance.GetTeamDataList();
        for (int i = 0; i < teamList.Count; i++)
        {
            // Teams with id 90 or higher get no icon.
            if (teamList[i].id < 90)
            {
                ApiEquipEmblem emblemData = new ApiEquipEmblem();
                emblemData.emblem_group = teamList[i].id;
                ExEmblemData exEmblemData = Singleton<DataManager>.Instance.GetEmblemDataByTeamId(teamList[i].id, CharacterGrade.N);
                if (exEmblemData != null)
                {
                    // The grade is the N-grade emblem's Level cast to CharacterGrade. When no such
                    // emblem exists, emblem_grade keeps its default value.
                    emblemData.emblem_grade = (CharacterGrade)exEmblemData.Level;
                }

                GameObject emblemObj = NGUITools.AddChild(grid.gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_icon"));

                Singleton<DataManager>.Instance.EmblemObjectSetting(emblemObj, teamList[i].id, true);

                // Names come from the position in teamList, not a running count, so skipped teams
                // leave gaps. With ids 5, 95, 7 the icons are named 1 and 3.
                emblemObj.name = (i+1).ToString();
                EmblemData emblem = emblemObj.GetComponent<EmblemData>();
                emblem.SelectEmblemData = emblemData;
                emblem.onClick = OnClickEmblemIcon;
            }
        }
        // Called once after every child exists so the grid lays out all icons in a single pass.
        grid.Reposition();
    }


    void OnClickEmblemIcon(EmblemData _emblemData)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        Singleton<AppManager>.Instance.userEmblem = _emblemData.SelectEmblemData;
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Emblem_Info);
    }
}
