using UnityEngine;

/// <summary>
/// Root of the MainGNB (lobby) scene. It opens the navigation on the layer that the scene was
/// loaded for, hands the lobby to the tutorial or runs the lobby's event check, and takes the back
/// key: the top popup first, then the layer's back, and on the main layer the exit question.
/// </summary>
public class MainGNBScene : MonoBehaviour
{
	/// <summary>
	/// The layer the lobby opens on; set before the scene is loaded.
	/// </summary>
	public static GNBLayerMode loadGNBLayer = GNBLayerMode.GNB_Main;

	/// <summary>
	/// The notices are shown on the first lobby visit of a run only.
	/// </summary>
	public static bool is_notice_once;

	/// <summary>
	/// False while an effect runs that the back key must not cut short; each scene load starts with
	/// it on.
	/// </summary>
	public static bool IsBackKeyCheck { get; set; }

	void Awake()
	{
		IsBackKeyCheck = true;
		// The unit lists and team sets of the lobby take their slots from this pool.
		UIUnitSlot.Initialize();
	}

	void Start()
	{
		UIGlobalNavigation.Instance.GNBLayerLoad(loadGNBLayer);

		if(!TutorialManager.SetEventMessage(TutorialEvent.GNBSceneLoad))
		{
			UIGlobalNavigation.Instance.EventViewHandler();
		}
	}

	void Update()
	{
		if(!Input.GetKeyUp(KeyCode.Escape) || !IsBackKeyCheck)
		{
			return;
		}

		UIPopupBase popup = UIPopupBase.CurrentPopup();
		if(popup != null)
		{
			popup.OnKeyBack();
			return;
		}

		UIGlobalNavigation navigation = UIGlobalNavigation.Instance;
		UIGNBLayer layer = navigation.currentLayer;
		if(navigation.is_move_layer || layer == null)
		{
			return;
		}

		if(layer.gnbLayerMode != GNBLayerMode.GNB_Main)
		{
			// A tab's root layer has no parent in the tree, so its back goes to the main layer,
			// after the layer's own exit as for a tab change.
			if(UIGNBLayer.LayerParent(layer.gnbLayerMode) == GNBLayerMode.GNB_None)
			{
				layer.OnGNBLayerChange(delegate(bool is_complete)
				{
					if(is_complete)
					{
						navigation.GNBLayerLoad(GNBLayerMode.GNB_Main);
					}
				});
			}
			else
			{
				layer.OnGNBLayerBack();
			}
			return;
		}

		UIPopupBase exitPopup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		exitPopup.PopupText = Singleton<AppManager>.Instance.GetSystemText("game_exit_question");
		exitPopup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				Application.Quit();
			}
		};
	}
}
