using UnityEngine;

/// <summary>
/// Root of the Prologue scene: the story's opening plays through to its clip's end, then the lobby
/// loads on MainGNBScene.loadGNBLayer (the main layer for a new account, whose tutorial begins
/// there; the collection after a replay from it).
/// </summary>
public class PrologueScene : MonoBehaviour
{
	void Start()
	{
		GameObject prologue = NGUITools.AddChild(gameObject, ResourceHelper.LoadPrefab("prefabs/Prologue/ui_prologue"));
		prologue.GetComponent<AnimationEventTrigger>().onAnimationEnd.Add(new EventDelegate(() =>
		{
			Application.LoadLevel(SceneMode.MainGNB.ToString());
		}));
	}
}
