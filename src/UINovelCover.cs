/*
 * Displays one novel team as a clickable cover: thumbnail, new-novel badge, team name and an
 * unlocked/total count. Awake looks up the child widgets and routes clicks on the frame to the
 * onClick callback. Awake must therefore run before NovelTeam is assigned, because its setter
 * calls ApplyData, which writes to those widgets. The team name comes from DataManager by team_id
 * and is shortened to fit a fixed width.
 */
using UnityEngine;

public class UINovelCover : MonoBehaviour
{
    private UITexture ui_thumbnail;
    private GameObject ui_frame;
    private UISprite ui_new;
    private UILabel ui_name;
    private UILabel ui_count;

    public System.Action<UINovelCover> onClick;

    private ExportNovelTeam novelTeamData;
    public ExportNovelTeam NovelTeam
    {
        get { return novelTeamData; }
        set
        {
            novelTeamData = value;
            ApplyData();
        }
    }

    private bool IsNewIcon
    {
        get { return ui_new.gameObject.activeSelf; }
        set { ui_new.gameObject.SetActive(value); }
    }

    public bool ThumbnailEnable
    {
        get { return ui_thumbnail.gameObject.activeSelf; }
        set { ui_thumbnail.gameObject.SetActive(value); }
    }

    void Awake()
    {
        Transform trans = transform;

        ui_thumbnail = trans.FindChild("ui_thumbnail").GetComponent<UITexture>();
        ui_new = trans.FindChild("ui_new").GetComponent<UISprite>();
        ui_name = trans.FindChild("ui_desc/ui_name").GetComponent<UILabel>();
        ui_count = trans.FindChild("ui_desc/ui_count").GetComponent<UILabel>();
        ui_frame = trans.FindChild("ui_frame").gameObject;

        FGEventListener.Get(ui_frame).onClick = OnClickThumbnail;
    }

    /// <summary>
    /// With no team data every widget is cleared. If DataManager has no entry for team_id, the name
    /// label keeps whatever text it showed before.
    /// </summary>
    public void ApplyData()
    {
        if (novelTeamData == null)
        {
            ui_thumbnail.mainTexture = null;
            IsNewIcon = false;
            SetTeamName(string.Empty);
            SetTeamCount(0, 0);
        }
        else
        {
            ui_thumbnail.mainTexture = ResourceHelper.LoadNovelImage(novelTeamData.res_thumb);

            IsNewIcon = novelTeamData.HasNewNovel;

            var data = Singleton<DataManager>.Instance.GetTeamDataById(novelTeamData.team_id);
            if (data != null)
            {
                SetTeamName(data.name);
            }

            SetTeamCount(novelTeamData.UnLockCount, novelTeamData.PersonCount);
        }
    }

    private void SetTeamName(string name)
    {
        ui_name.text = name;
        // Shortens from the end until the rendered width drops under 94: a too-wide 8-character
        // name tries 7 characters plus "..", then 6, and so on; if none fits, the last attempt,
        // one character plus "..", stays.
        if (ui_name.printedSize.x > 94f)
        {
            for (int cnt = name.Length - 1; cnt > 0; cnt--)
            {
                ui_name.text = string.Format("{0}..", name.Substring(0, cnt));
                if (ui_name.printedSize.x < 94f)
                    break;
            }
        }
    }

    private void SetTeamCount(int min, int max)
    {
        // Produces text such as "3[00D8FF]/10[-]", where the NGUI colour markup tints the slash
        // and the total.
        ui_count.text = string.Format("{0}[00D8FF]/{1}[-]", min, max);
    }

    void OnClickThumbnail()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    public void AddDragScrollView()
    {
        if (ui_frame.GetComponent<UIDragScrollView>() == null)
        {
            ui_frame.AddComponent<UIDragScrollView>();
        }
    }
}
