using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game run as the player starts it (stubs/Player), in this process, against one game server
/// stand-in shared by the tests; commands are the player's typed ones.
/// </summary>
public sealed class GameRun
{
	static GameServerStub.GameServer server;
	public static GameServerStub.GameServer Server
	{
		get
		{
			if (server == null)
			{
				server = new GameServerStub.GameServer();
				server.Start(0);
			}
			return server;
		}
	}

	public readonly string DataRoot;
	public readonly StringWriter Output = new StringWriter();
	readonly Commands commands;

	/// A start from the Logo scene; the same data folder is a restart of the same install.
	public GameRun(string dataRoot = null, string serverUrl = null)
	{
		EngineLoop.Reset();
		// The sort settings live for the app's run: a new start has them at their start.
		UIPopupUnitSort.SortMode = UnitSortMode.Level;
		UIPopupUnitSort.SortBy = UnitSortBy.OrderByDescending;
		UIPopupUnitSort.SortElementBitMask = UnitSortElement.ALL;
		UIPopupUnitSort.SortGradeBitMask = UnitSortGrade.ALL;
		UIPopupUnitSort.IS_HOID = UIPopupUnitSort.IS_SETTING_UNIT = UIPopupUnitSort.IS_MATERIAL = false;
		DataRoot = dataRoot ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		EngineLoop.DataRoot = DataRoot;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl ?? Server.Url);
		commands = new Commands(Output);
		Program.Start();
	}

	public GameRun Do(params string[] lines)
	{
		foreach (string line in lines) commands.Run(line);
		return this;
	}

	public bool Until(Func<bool> condition, float seconds = 60f) { return EngineLoop.RunUntil(condition, seconds); }
	public bool UntilScene(string scene, float seconds = 60f) { return Until(() => Application.loadedLevelName == scene, seconds); }
	public static bool Shows(string path) { return Commands.Find(path) != null; }
	public static T Find<T>(string path) where T : Component { GameObject go = Commands.Find(path); return go == null ? null : go.GetComponent<T>(); }

	/// A new install through the terms, the title screen and the nickname, to the account's creation.
	public static GameRun NewAccount(string nickname)
	{
		GameRun run = new GameRun();
		run.Until(() => Shows("ui_popup_game_agreed"));
		run.Do("tap ui_popup_game_agreed/OnPopupOk");
		run.TapTitle().Until(() => Shows("ui_popup_nickname"));
		run.Do("type ui_popup_nickname/popupText " + nickname, "tap ui_popup_nickname/OnPopupOk", "tap ui_popup_common_OkCancel/OnPopupOk");
		return run;
	}

	/// The title screen's tap, once it asks for one.
	public GameRun TapTitle()
	{
		Until(() => Shows("ui_touch_screen"));
		return Do("tap ui_title");
	}

	public long UserOid { get { return AppManager.Instance.currentUserID; } }

	/// A new account whose tutorial is done (and what setup changes in it), restarted into the lobby.
	public static GameRun InLobby(string nickname, Action<GameServerStub.Account> setup = null)
	{
		GameRun first = NewAccount(nickname);
		first.Until(() => AppManager.Instance.isUserLogin && Application.loadedLevelName != "Intro");
		Server.State.Accounts[first.UserOid].Tutorial = (int)TutorialManager.TutorialMode.MainSceneMode;
		if (setup != null) setup(Server.State.Accounts[first.UserOid]);
		GameRun run = new GameRun(first.DataRoot).TapTitle();
		run.UntilScene("MainGNB");
		run.Until(() => UIGlobalNavigation.Instance != null && UIGlobalNavigation.Instance.currentLayer != null);
		return run;
	}
}
