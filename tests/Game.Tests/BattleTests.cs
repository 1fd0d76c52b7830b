using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using GS = GameManager.GameState;

/// <summary>
/// The battle: a stage played through GameManager's own states from the loading screen
/// to its result, and the rules it rests on. The finger is fed to Input as the device gives it.
/// </summary>
public class BattleTests
{
	const int Stage = 1010101;

	static GameManager Game { get { return GameManager.Instance; } }
	static GS State { get { return (GS)Game.CurrentState; } }

	/// A player whose units are at their top level, with a helper, sent into the stage through the
	/// loading screen as the team screen sends it; returns when the first turn takes a finger.
	static GameRun IntoBattle(string nick)
	{
		GameRun.InLobby(nick + "H");
		GameRun run = GameRun.InLobby(nick);
		foreach (ApiUserUnit u in GameRun.Server.State.Accounts[run.UserOid].Units)
		{
			CharacterGrade grade = DataManager.Instance.GetExportCharacter(u.unit_id).grade;
			for (int level = 1; DataManager.Instance.GetUnitLevelExp(level, grade) != null; ++level)
				u.unit_total_exp = DataManager.Instance.GetUnitLevelExp(level, grade).next_exp;
		}
		run = new GameRun(run.DataRoot).TapTitle();
		run.Until(() => UIGlobalNavigation.Instance != null && UIGlobalNavigation.Instance.currentLayer != null);
		bool listed = false;
		ApiManager.Instance.StartCoroutine(ApiManager.Instance.ApiGetUserHelperList(r => listed = true));
		run.Until(() => listed);
		ApiUserFriend helper = DataManager.Instance.GetUserHelperList().First(f => f.nickname == nick + "H");
		helper.userCharacter.UserUnit.user_oid = helper.friend_oid;
		DataManager.Instance.SetFriendCharacter(helper.userCharacter);
		DataManager.Instance.SelectedPlayMode = GamePlayMode.SingleMode;
		DataManager.Instance.SelectedStageId = Stage;
		Application.LoadLevel(SceneMode.LoadingUI.ToString());
		Assert.True(MyTurn());
		return run;
	}

	/// Until the player's turn takes a finger (its banner and buff checks done).
	static bool MyTurn()
	{
		bool turn = EngineLoop.RunUntil(() => Application.loadedLevelName == "Game" && Game != null && State == GS.UserTurnState, 60f);
		EngineLoop.Run(1f);
		return turn;
	}

	/// A finger put on the unit (above the bottom strip, which takes no pull), pulled back away
	/// from the aim by length (world units) and lifted.
	internal static void Pull(Unit unit, Vector3 aim, float length)
	{
		Camera cam = Camera.main;
		Vector3 at = new Vector3(unit.CenterPosition.x, Mathf.Max(unit.CenterPosition.y, -2.9f));
		Vector3 from = cam.WorldToScreenPoint(at);
		Vector3 to = cam.WorldToScreenPoint(at - (aim - unit.CenterPosition).normalized * length);
		Input.FeedMousePosition(from);
		Input.FeedMouseButton(0, true);
		EngineLoop.Run(0.1f);
		for (int i = 1; i <= 5; ++i)
		{
			Input.FeedMousePosition(Vector3.Lerp(from, to, i / 5f));
			EngineLoop.Step();
		}
		Input.FeedMouseButton(0, false);
		EngineLoop.Run(0.1f);
	}

	static void Tap()
	{
		Input.FeedMouseButton(0, true);
		EngineLoop.Step();
		Input.FeedMouseButton(0, false);
		EngineLoop.Step();
	}

	internal static Unit NearestMob(Unit unit)
	{
		return EntityManager.ActiveUnitList.Where(m => m.IsMob && m.IsAlive && !m.Sleep).OrderBy(m => Vector3.Distance(m.CenterPosition, unit.CenterPosition)).First();
	}

	/// Plays on, each turn of the player a shot at the nearest mob, until stop holds.
	static void PlayUntil(Func<bool> stop)
	{
		float end = Time.time + 900f;
		while (!stop() && Time.time < end)
		{
			if (Application.loadedLevelName == "Game" && State == GS.UserTurnState && MyTurn())
				Pull(Game.ActiveUnit, NearestMob(Game.ActiveUnit).CenterPosition, 2f);
			else
				EngineLoop.Step();
		}
	}

	/// A shot of the unit now playing that reaches nobody.
	static Unit ShortShot()
	{
		Unit unit = Game.ActiveUnit;
		unit.DefaultMovementDistanceUserMeter = 1f;
		unit.ApplyState();
		Pull(unit, unit.CenterPosition + Vector3.up, 2f);
		return unit;
	}

	/// The player loses the turn now played: the team's HP is gone when the move is settled.
	static void Lose()
	{
		Assert.True(MyTurn());
		Unit.UserHP = 0;
		EntityManager.ClearGameItem();
		ShortShot();
	}

	[Fact]
	public void StagePlaysFromItsFirstTurnToItsResult()
	{
		GameRun run = IntoBattle("Stage");
		GameManager gm = Game;
		int errors = EngineLoop.Errors.Count;
		Assert.Equal(4, EntityManager.UserUnitList.Count);
		Assert.Equal(EntityManager.UserUnitList.Sum(u => u.HPMax), Unit.UserMaxHP);
		Assert.Equal(Unit.UserMaxHP, Unit.UserHP);
		Assert.Equal(gm.data.gameDataList[0].mobEntryData.mobIdList.Count(id => id != 0), EntityManager.MobUnitList.Count);

		// A pull under the minimum cancels the shot; a longer one shoots: the unit takes the item on
		// its way and hits the mob, inside the walls, and a tap then fires its active skill.
		Unit shooter = gm.ActiveUnit;
		Unit mob = NearestMob(shooter);
		int mobHP = mob.HP, sp = shooter.GetData("IB_SP");
		GameItem item = EntityManager.CreateGameItem(DataManager.Instance.GetGameItemDataById(2));
		item.CenterPosition = (shooter.CenterPosition + mob.CenterPosition) / 2;
		Pull(shooter, mob.CenterPosition, 0.3f);
		EngineLoop.Run(0.5f);
		Assert.Equal(GS.UserTurnState, State);
		Assert.False(shooter.moving);
		Pull(shooter, mob.CenterPosition, 2f);
		Assert.Equal(GS.MoveState, State);
		float reach = 0f;
		Assert.True(EngineLoop.RunUntil(() => { reach = Mathf.Max(reach, Mathf.Abs(shooter.CenterPosition.x) + shooter.Radius); return mob.HP < mobHP; }, 10f));
		Tap();
		Assert.True(EngineLoop.RunUntil(() => !shooter.EnableActiveSkill, 1f));
		Assert.True(EngineLoop.RunUntil(() => State != GS.MoveState, 30f));
		Assert.DoesNotContain(item, EntityManager.GameItemList);
		Assert.True(shooter.GetData("IB_SP") >= sp + 20);
		Assert.True(reach <= 3.15f, "out of the field: " + reach);

		// At full SP a tap on its portrait readies the ultimate, and a tap in the run fires it.
		Assert.True(MyTurn());
		shooter = gm.ActiveUnit;
		shooter.SetData("IB_SP", 100);
		run.Do("tap uiUserStatusList" + EntityManager.UserUnitList.IndexOf(shooter));
		Assert.True(shooter.IsUltimateSkillOn);
		Pull(shooter, NearestMob(shooter).CenterPosition, 2f);
		Tap();
		Assert.True(EngineLoop.RunUntil(() => shooter.feedbackData.UltimateCount == 1, 10f));

		// Mobs take their turns, and the team HP bar falls with their hits; the first round clears
		// and the second enters; the last clears, on the tenth turn.
		bool enemyTurn = false;
		int round2Mobs = 0;
		long mvp = 0;
		float hitHP = -1f, hitBar = -1f;
		PlayUntil(() =>
		{
			if (Application.loadedLevelName != "Game") return true;
			enemyTurn |= State == GS.EnemyAttackState;
			if (hitHP < 0f && Unit.UserHP < Unit.UserMaxHP)
			{
				hitHP = (float)Unit.UserHP / Unit.UserMaxHP;
				hitBar = GameRun.Find<UIProgressBar>("uiUserHp/progressBarHpTop").value;
			}
			if (gm.data.currentRound == 2 && State == GS.ReadyState) round2Mobs = EntityManager.MobUnitList.Count;
			if (State == GS.ExitState && mvp == 0)
			{
				mvp = gm.GetMVPUnit().Uid;
				gm.data.currentTurn = 9;
			}
			return false;
		});
		Assert.True(enemyTurn);
		Assert.True(hitHP > 0f && hitHP < 1f);
		Assert.Equal(hitHP, hitBar, 2);
		Assert.Equal(gm.data.gameDataList[1].mobEntryData.mobIdList.Count(id => id != 0), round2Mobs);
		Assert.NotEqual(0, mvp);

		// The clear is reported with the MVP, its rank (the HUD's at the tenth turn of a stage of
		// six S-rank turns) is kept by the server, and the result scene shows the rank and the
		// gains, then goes to the lobby.
		Assert.Equal("GameResult", Application.loadedLevelName);
		ApiGameClearResult result = DataManager.Instance.LastClearResult;
		Assert.Equal(Stage, result.stage_id);
		Assert.Equal(mvp, result.mvp_unit);
		Assert.Equal(6, DataManager.Instance.GetStageDataById(Stage).sRankClearTurn);
		Assert.Equal(StageRank.A, result.stage_clear_rank);
		Assert.Equal(result.stage_clear_rank, GameRun.Server.State.Accounts[run.UserOid].Clears[Stage]);
		Assert.False(GameSave.Exists());
		run.Do("wait 3", "tap ui_game_result", "wait 3", "tap ui_game_result", "wait 3");
		Assert.Equal(SpriteNameHelper.GetStageRankName(result.stage_clear_rank), GameRun.Find<UISprite>("rank_ani/rank_01").spriteName);
		run.Do("wait 3");
		Assert.Equal(DataManager.Instance.GetStageDataById(Stage).userExp.ToString(), GameRun.Find<UILabel>("total_exp").text);
		run.Do("tap ui_mission_rank", "wait 3", "tap ui_mission_rank", "wait 3", "tap ui_quest_bonus", "wait 3", "tap ui_friend/window/btn_red");
		// The popups of what the stage opened (a chapter reward, a new novel) are answered on the way.
		for (int i = 0; i < 3 && run.Until(() => UIPopupBase.CurrentPopup() != null || Application.loadedLevelName != "GameResult", 5f); ++i)
			if (UIPopupBase.CurrentPopup() != null) run.Do("tap " + UIPopupBase.CurrentPopup().PopupTag + "/OnPopupOk");
		Assert.True(run.UntilScene("MainGNB", 10f));
		// The stage list shows the clear and its rank at once, and the next stage is open.
		const string stages = "ui_stage/ui_scroll/ui_grid/";
		Assert.True(run.Until(() => GameRun.Shows("ui_gnb_main")));
		run.Do("tap ui_gnb_main/OnClickGamePlay", "tap ui_game_play_mode/ui_mode/btn_single",
			"tap ui_game_play_mode/ui_type/btn_standard", "wait 0.5", "tap ui_chapter/ui_scroll/ui_grid/item_00", "wait 0.5");
		Assert.Equal("quest_icon_clear", GameRun.Find<UISprite>(stages + "item_00/ui_new").spriteName);
		Assert.Equal(SpriteNameHelper.GetStageRankNameSmall(result.stage_clear_rank), GameRun.Find<UISprite>(stages + "item_00/ui_stage_rank/ui_rank").spriteName);
		Assert.True(GameRun.Shows(stages + "item_01"));
		Assert.Equal(errors, EngineLoop.Errors.Count);
	}

	[Fact]
	public void HealShowsWhatTheTeamGotBack()
	{
		IntoBattle("Heal");
		Unit shooter = Game.ActiveUnit, mob = NearestMob(shooter);
		Unit.UserHP = Unit.UserMaxHP / 2;
		int hp = Unit.UserHP, errors = EngineLoop.Errors.Count;
		GameItem kit = EntityManager.CreateGameItem(DataManager.Instance.GetGameItemDataById(1));
		kit.CenterPosition = (shooter.CenterPosition + mob.CenterPosition) / 2;
		Pull(shooter, mob.CenterPosition, 2f);
		Assert.True(EngineLoop.RunUntil(() => Unit.UserHP > hp, 10f));
		// The med kit's full heal stops at the maximum, and the number over the unit is what came back.
		Assert.Equal(Unit.UserMaxHP, Unit.UserHP);
		Assert.Equal("+" + (Unit.UserMaxHP - hp), GameRun.Find<UILabel>("UI FX/FX@Recovery/target").text);
		Assert.Equal(errors, EngineLoop.Errors.Count);
	}

	[Fact]
	public void CollisionsHitKnockAndBounceOffTheWalls()
	{
		IntoBattle("Bump");
		GameManager gm = Game;
		Unit a = gm.ActiveUnit, team = a.NextUnit, mob = NearestMob(a);
		int far = 0;
		foreach (Unit u in EntityManager.ActiveUnitList.Where(u => u != a && u != team && u != mob))
			u.CenterPosition = new Vector3(-20f - 3f * far++, 20f);
		Action<Unit, AttackType> hit = (target, type) =>
		{
			a.ContactList.Clear();
			target.ContactList.Clear();
			a.attackType = type;
			a.Attacker = true;
			a.CenterPosition = Vector3.zero;
			a.Shoot(Vector3.right, 2f, 2f);
			target.ResetData();
			target.CenterPosition = new Vector3(a.Radius + target.Radius, 0f);
			team.CenterPosition = target == team ? team.CenterPosition : new Vector3(-10f, 10f);
			mob.CenterPosition = target == mob ? mob.CenterPosition : new Vector3(10f, 10f);
			Assert.Equal(1, gm.CheckForCollision());	// touching counts
			gm.ResolveCollisions();
		};

		// A pushing attacker knocks the enemy on along its line and hits it.
		int hp = mob.HP;
		hit(mob, AttackType.PUSH);
		Assert.True(mob.moving);
		Assert.Equal(Vector3.right, mob.Direction);
		Assert.Equal(a.KnockbackDistance, mob.currentMoveDistance, 3);
		EngineLoop.Run(0.1f);
		Assert.True(mob.HP < hp);
		// A reflecting one bounces back off it; one that meets a mob that ignores knockback turns
		// away and leaves it standing.
		hit(mob, AttackType.REFLECTION);
		Assert.Equal(Vector3.left, a.Direction);
		mob.ignoreKnockback = true;
		hit(mob, AttackType.PUSH);
		Assert.False(mob.moving);
		Assert.True(a.Direction.x < 0f);
		// A teammate in the way is pushed aside, whatever the attack.
		hit(team, AttackType.REFLECTION);
		Assert.True(team.moving);
		Assert.Equal(Vector3.right, a.Direction);
		// Once its run is over it pushes nobody (a teammate at a wall would be pushed for ever).
		a.currentMoveDistance = 0f;
		a.UpdateUnit();
		team.ResetData();
		gm.CheckForCollision();
		gm.ResolveCollisions();
		Assert.False(team.moving);

		// A unit running into a wall bounces back and is put inside it; one found past a wall is
		// set back a radius from it.
		a.CenterPosition = new Vector3(-3.1f + a.Radius * 0.5f, 0f);
		a.Shoot(Vector3.left, 2f, 2f);
		gm.CheckForCollisionWall(a);
		Assert.True(a.collisionWall);
		Assert.Equal(Vector3.right, a.Direction);
		Assert.True(a.CenterPosition.x >= -3.1f + a.Radius - 0.001f);
		a.CenterPosition = new Vector3(4f, 0f);
		Assert.True(gm.ResolveWallCollisions());
		Assert.Equal(3.1f - a.Radius, a.CenterPosition.x, 3);
	}

	[Fact]
	public void TurnsGoRoundTheTeamAndMobsActOnTheirPatterns()
	{
		IntoBattle("Turns");
		GameManager gm = Game;
		List<Unit> mobs = EntityManager.MobUnitList;
		for (int i = 0; i < mobs.Count; ++i)
			mobs[i].Mob.SetPattern(i == 0 ? "2" : i == 1 ? "1,2" : "1");
		List<Unit> players = new List<Unit>();
		List<string> acts = new List<string>();
		for (int turn = 0; turn < 3; ++turn)
		{
			Assert.True(MyTurn());
			players.Add(ShortShot());
			string acted = "";
			EngineLoop.RunUntil(() =>
			{
				Unit attacker = mobs.FirstOrDefault(m => m.Attacker);
				if (State == GS.MoveState && attacker != null && !acted.EndsWith(mobs.IndexOf(attacker).ToString()))
					acted += mobs.IndexOf(attacker);
				return State == GS.UserTurnState;
			}, 60f);
			acts.Add(acted);
		}
		Assert.Equal(new[] { "0", "01", "0" }, acts);
		Assert.Same(players[0].NextUnit, players[1]);
		Assert.Same(players[1].NextUnit, players[2]);
		Assert.Equal(3, players.Distinct().Count());
	}

	[Fact]
	public void DamageFollowsTheElementsTheBackAndTheCorner()
	{
		EngineLoop.Reset();
		DataManager dm = DataManager.Instance;
		for (IEnumerator load = dm.LoadData(); load.MoveNext(); ) { }
		Func<int, Unit> make = id =>
		{
			Unit made = null;
			for (IEnumerator e = EntityManager.CreateUserUnit(new UserCharacter(new ApiUserUnit { unit_id = id, unit_oid = id }), 1, u => made = u); e.MoveNext(); ) { }
			return made;
		};
		Unit a = make(100110001), d = make(100120002);
		Func<bool, int> damage = back =>
		{
			int result = 0;
			for (IEnumerator e = GameUtil.CalculateSlingShotAttackDamage(a, d, back, r => result = r); e.MoveNext(); ) { }
			return result;
		};
		Action<float, int> near = (expected, actual) => Assert.InRange(actual, expected - 1.5f, expected + 1.5f);
		d.Element = CharacterElement.FIRE;
		int even = damage(false);
		d.Element = CharacterElement.TREE;
		near(even * 1.5f, damage(false));	// fire beats tree
		d.Element = CharacterElement.WATER;
		near(even * 0.5f, damage(false));	// and loses to water
		a.Element = CharacterElement.LIGHT;
		d.Element = CharacterElement.DARK;
		near(even * 1.5f, damage(false));	// light and dark beat each other
		a.Element = CharacterElement.DARK;
		d.Element = CharacterElement.LIGHT;
		near(even * 1.5f, damage(false));
		d.Element = CharacterElement.DARK;
		Assert.Equal(even, damage(false));
		near(even * (1f + a.GetBackAttackBonus() * 0.01f), damage(true));
		d.beShotCountCorner = 2;	// two hits against a wall quarter it
		near(even / 4f, damage(false));
		a.SetData("IB_ATTACK_DAMAGE", 0);
		Assert.Equal(1, damage(false));
	}

	[Fact]
	public void LostBattleRevivesOnceThenGivesUp()
	{
		GameRun run = IntoBattle("Revive");
		long oid = run.UserOid;
		GameRun.Server.State.Accounts[oid].Cash = 7;
		Lose();
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_game_revive")));
		run.Do("tap ui_popup_game_revive/OnPopupOk");
		Assert.True(MyTurn());
		Assert.Equal(Unit.UserMaxHP, Unit.UserHP);
		Assert.Equal(2, GameRun.Server.State.Accounts[oid].Cash);
		Assert.True(EntityManager.UserUnitList.All(u => u.GetData("IB_SP") == 100));

		Lose();
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_game_revive")));
		run.Do("tap ui_popup_game_revive/OnPopupCancel");
		Assert.True(run.UntilScene("MainGNB"));
		Assert.Null(GameRun.Server.State.Accounts[oid].Playing);
		Assert.False(GameSave.Exists());
	}

	[Fact]
	public void PauseResumesOrGivesTheStageUp()
	{
		GameRun run = IntoBattle("Pause");
		run.Do("back");
		Assert.True(GameRun.Shows("ui_popup_pause"));
		Assert.Equal(0f, Time.timeScale);
		run.Do("back");
		Assert.False(GameRun.Shows("ui_popup_pause"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GS.UserTurnState, State);

		run.Do("tap Game/uiMenuButton", "tap ui_popup_pause/OnPopupCancel", "tap ui_popup_exit_game_confirm/OnPopupOk");
		Assert.True(run.UntilScene("MainGNB"));
		Assert.Null(GameRun.Server.State.Accounts[run.UserOid].Playing);
		Assert.False(GameSave.Exists());
	}

	[Fact]
	public void BattleLeftInTheMiddleResumesAtTheNextStart()
	{
		GameRun run = IntoBattle("Resume");
		GameManager gm = Game;
		Pull(gm.ActiveUnit, NearestMob(gm.ActiveUnit).CenterPosition, 2f);
		Assert.True(MyTurn());
		int turn = gm.data.currentTurn, hp = Unit.UserHP;
		long active = gm.ActiveUnit.Uid;
		var mobs = EntityManager.MobUnitList.Select(m => new { m.HP, m.IsAlive, m.CenterPosition }).ToList();
		var users = EntityManager.UserUnitList.Select(u => u.CenterPosition).ToList();

		run = new GameRun(run.DataRoot).TapTitle();
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_common_OkCancel")));
		run.Do("tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.True(MyTurn());
		gm = Game;
		Assert.Equal(turn, gm.data.currentTurn);
		Assert.Equal(hp, Unit.UserHP);
		Assert.Equal(active, gm.ActiveUnit.Uid);
		// The living mobs and the team stand where they stood, the mobs with their HP.
		Assert.Equal(mobs.Select(m => m.IsAlive), EntityManager.MobUnitList.Select(m => m.IsAlive));
		Assert.All(EntityManager.MobUnitList.Where(m => m.IsAlive), m => Assert.Equal(mobs[m.orderNo - 1].HP, m.HP));
		Assert.All(EntityManager.MobUnitList.Where(m => m.IsAlive), m => Assert.True(Vector3.Distance(mobs[m.orderNo - 1].CenterPosition, m.CenterPosition) < 0.05f));
		Assert.All(EntityManager.UserUnitList, u => Assert.True(Vector3.Distance(users[u.orderNo - 1], u.CenterPosition) < 0.05f));
	}
}
