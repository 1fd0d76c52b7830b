/*
 * Starts the client through GameRun and EngineLoop and checks each step of launch against the
 * loaded scene, the visible UI and the stub server's accounts. Each test builds its own run. The
 * logo timeline is stepped in engine seconds, and account creation goes through the nickname
 * popup. Restarts reuse a run's DataRoot, so the client reads its saved id again. Error handling
 * is checked twice: once with an unreachable server address, once with a request the server
 * answers with an error.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LogoShowsTheNoticeThenTheLogosAndLoadsTheIntro()
	{
		new GameRun();
		Assert.Equal("Logo", Application.loadedLevelName);
		UISprite notice = GameRun.Find<UISprite>("Logo/ui_warning_msg");
		for (int i = 1; i <= 4; ++i)
			Assert.Equal(AppManager.Instance.GetSystemText("app_warning_msg0" + i), GameRun.Find<UILabel>("ui_warning_msg/ui_text0" + i).text);

		// After one second the notice is fully shown (alpha 1 within two decimals); 2.1 seconds
		// more, about 3.1 in all, and it has been hidden.
		EngineLoop.Run(1f);
		Assert.Equal(1f, notice.alpha, 2);
		EngineLoop.Run(2.1f);
		Assert.False(notice.gameObject.activeSelf);
		UITexture logo = GameRun.Find<UITexture>("Logo/ui_background");
		// One more second brings the logo to full alpha while the Logo scene is still loaded; the
		// Intro load must then follow within six seconds.
		EngineLoop.Run(1f);
		Assert.Equal(1f, logo.alpha, 2);
		Assert.Equal("Logo", Application.loadedLevelName);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Intro", 6f));
	}

	[Fact]
	public void NewInstallAgreesCreatesTheAccountAndLoadsTheData()
	{
		GameRun run = GameRun.NewAccount("a");
		// The code's nickname pattern refuses one letter: no confirmation is asked.
		Assert.True(GameRun.Shows("ui_popup_nickname"));
		Assert.False(GameRun.Shows("ui_popup_common_OkCancel"));
		run.Do("type ui_popup_nickname/popupText Hero", "tap ui_popup_nickname/OnPopupOk");
		Assert.Contains("Hero", UIPopupBase.CurrentPopup().PopupText);
		run.Do("tap ui_popup_common_OkCancel/OnPopupOk");

		// A new account's tutorial starts in the Prologue scene; the lobby comes after it.
		Assert.True(run.UntilScene("Prologue"));
		Assert.Equal("Hero", AppManager.Instance.userInfo.nickname);
		Assert.Equal("Hero", GameRun.Server.State.Accounts[run.UserOid].Nickname);
		Assert.NotEmpty(DataManager.Instance.GetUserCharacterList());
		Assert.Equal(run.UserOid, AppManager.Instance.saveUserID);
	}

	[Fact]
	public void SecondStartLogsInWithTheSavedIdWithoutAsking()
	{
		GameRun run = GameRun.InLobby("Again");
		Assert.Equal("MainGNB", Application.loadedLevelName);
		Assert.Equal("Again", AppManager.Instance.userInfo.nickname);
	}

	[Fact]
	public void UnknownSavedIdFallsBackToAccountCreation()
	{
		GameRun first = GameRun.NewAccount("Gone");
		first.UntilScene("Prologue");
		GameRun.Server.State.Accounts.Remove(first.UserOid);
		// The same DataRoot keeps the removed account's saved id, which the server no longer
		// knows, so the title tap leads back to the nickname popup.
		GameRun run = new GameRun(first.DataRoot).TapTitle();
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_nickname")));
	}

	[Fact]
	public void ServerErrorReachesTheErrorPopupAndUnreachableServerTheNetworkOne()
	{
		// Nothing is expected to answer on port 1 of the local host, so the popup must carry the
		// connect_fail text.
		GameRun run = new GameRun(null, "http://127.0.0.1:1/");
		Assert.True(run.Until(() => UIPopupBase.CurrentPopup() != null && UIPopupBase.CurrentPopup().PopupTag == "ApiErrorPopupTag"));
		Assert.Equal(AppManager.Instance.GetSystemText("connect_fail"), UIPopupBase.CurrentPopup().PopupText);

		run = GameRun.InLobby("Errs");
		string refused = null;
		ApiManager api = ApiManager.Instance;
		// A one-letter nickname is sent straight through ApiManager; its popup text must differ
		// from connect_fail, showing that the server's own reply reached the popup.
		api.StartCoroutine(api.ApiSetNickName("x", result => api.ShowApiErrorPopup(result, null)));
		run.Until(() => UIPopupBase.CurrentPopup() != null && UIPopupBase.CurrentPopup().PopupTag == "ApiErrorPopupTag", 5f);
		refused = UIPopupBase.CurrentPopup().PopupText;
		Assert.False(string.IsNullOrEmpty(refused));
		Assert.NotEqual(AppManager.Instance.GetSystemText("connect_fail"), refused);
	}
}
