using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Gacha and shop: the three draws, the crystal shop's purchase (the store answers unpaid), stamina
/// and unit slots bought with crystals, and what each refuses.
/// </summary>
public class GachaTests
{
	static GameServerStub.Account Account(GameRun run) { return GameRun.Server.State.Accounts[run.UserOid]; }

	static string Text(string key) { return DataManager.Instance.GetGameText(key); }

	static string Label(string path) { return GameRun.Find<UILabel>(path).text; }

	/// <summary>
	/// One draw: its popup's taps, then the gate, which waits for the user's pull; its clip's events
	/// lead to the drawn units' illustrations and then their list, each unit at the grade the server
	/// gave it (a colour reversal shows the unit a grade low only inside the clip). Gives the gate's animator.
	/// </summary>
	static Animator Draw(GameRun run, params string[] taps)
	{
		int units = Account(run).Units.Count;
		run.Do(taps);
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_gacha")));
		Animator gate = GameRun.Find<Animator>("ui_popup_gacha");
		run.Do("wait 5");
		Assert.False(GameRun.Shows("ui_popup_gacha_illust"));
		run.Do("drag ui_popup_gacha/UserInteraction 0 -300", "wait 5");
		Assert.False(GameRun.Shows("ui_popup_gacha"));
		List<ApiUserUnit> given = Account(run).Units.Skip(units).ToList();
		Assert.NotEmpty(given);
		foreach (ApiUserUnit unit in given)
		{
			UserCharacter drawn = DataManager.Instance.GetUserCharacter(unit.unit_oid);
			Assert.Equal(GameRun.Server.Tables.Character(unit.unit_id).grade, drawn.grade);
			Assert.Equal(drawn.name, Label("ui_popup_gacha_illust/ui_box/ui_name"));
			Assert.Equal(SpriteNameHelper.GetGradeNameBig(drawn.grade), GameRun.Find<UISprite>("ui_popup_gacha_illust/ui_box/ui_grade").spriteName);
			Assert.Equal(ResourceHelper.LoadCharacterImage(drawn.resImage), GameRun.Find<UITexture>("ui_popup_gacha_illust/ui_illust").mainTexture);
			run.Do("tap ui_popup_gacha_illust");
		}
		Transform list = GameRun.Find<Transform>("ui_popup_gachalist/ui_scroll/contents");
		Assert.Equal(given.Count, list.childCount);
		for (int i = 0; i < given.Count; i++)
		{
			UIUnitSlot slot = list.GetChild(i).GetComponent<UIUnitSlot>();
			Assert.Same(DataManager.Instance.GetUserCharacter(given[i].unit_oid), slot.userCharacter);
			Assert.Equal(SpriteNameHelper.GetSlotFlameName(GameRun.Server.Tables.Character(given[i].unit_id).grade), slot.transform.FindChild("ui_slot_frame").GetComponent<UISprite>().spriteName);
		}
		run.Do("tap ui_popup_gachalist/OnPopupCancel");
		if (GameRun.Shows("ui_popup_new_novel")) run.Do("tap ui_popup_new_novel/OnPopupOk");
		Assert.False(GameRun.Shows("ui_popup_gachalist") || GameRun.Shows("ui_popup_gacha"));
		return gate;
	}

	[Fact]
	public void EachDrawTakesItsCostAndShowsTheUnitItAdds()
	{
		GameRun run = GameRun.InLobby("Summoner", a => a.Cash = 60);
		run.Do("tap tab_gacha");
		Draw(run, "tap ui_premium_gacha/btn_single", "tap ui_popup_primium/OnPopupOk");
		Assert.Equal(55, Account(run).Cash);
		// The event draw gives SR and up; a seed whose first roll is one of the 30 in 100 has the gate reverse the colour.
		int seed = 0;
		for (UnityEngine.Random.seed = seed; UnityEngine.Random.Range(1, 101) > UIPopupGacha.ReversalRate; UnityEngine.Random.seed = ++seed) { }
		UnityEngine.Random.seed = seed;
		Assert.True(Draw(run, "tap ui_event_gacha/btn_single", "tap ui_popup_primium/OnPopupOk").GetBool("Reversal"));
		Assert.Equal(50, Account(run).Cash);
		int units = Account(run).Units.Count;
		Draw(run, "tap ui_premium_gacha/btn_multi", "tap ui_popup_primium/OnPopupOk");
		Assert.Equal(units + 10, Account(run).Units.Count);
		Assert.Equal(0, Account(run).Cash);
		Assert.Equal(0, (int)AppManager.Instance.userInfo.cash);
		// The friend draw's multi button draws as many as the points pay for: two, each shown, then the list.
		units = Account(run).Units.Count;
		Draw(run, "tap ui_friend_gacha/btn_gacha", "tap ui_popup_friendgacha/btn_multi");
		Assert.Equal(units + 2, Account(run).Units.Count);
		Assert.Equal(0, Account(run).FriendPoint);
		Assert.Equal("0", Label("ui_friend_gacha/friendpoint"));
		Assert.Equal(Account(run).Units.Count, DataManager.Instance.GetUserCharacterList().Count);
	}

	[Fact]
	public void DrawsShortOfCrystalsOrPointsAreRefused()
	{
		GameRun run = GameRun.InLobby("Short", a => a.FriendPoint = 40);
		int units = Account(run).Units.Count;
		run.Do("tap tab_gacha", "tap ui_friend_gacha/btn_gacha");
		Assert.Equal("40", Label("ui_popup_friendpoint_low/value3"));
		run.Do("tap ui_popup_friendpoint_low/btn_cancel");

		// The server's own check: the crystals were spent elsewhere since the client last heard.
		Account(run).Cash = 0;
		run.Do("tap ui_premium_gacha/btn_single", "tap ui_popup_primium/OnPopupOk");
		Assert.Equal("Not enough crystals.", Label("ui_popup_Ok/popupText"));
		run.Do("tap ui_popup_Ok/OnPopupOk");
		Assert.False(GameRun.Shows("ui_popup_gacha"));
		Assert.Equal(units, Account(run).Units.Count);

		// Ten draws need 50 crystals; Ok leads to the crystal shop instead.
		run.Do("tap ui_premium_gacha/btn_multi");
		Assert.Equal(Text("want_charge"), Label("ui_popup_primium/text"));
		run.Do("tap ui_popup_primium/OnPopupOk");
		Assert.True(run.Until(() => GameRun.Shows("ui_shop_crystal")));
		Assert.Equal(units, Account(run).Units.Count);
	}

	[Fact]
	public void DrawsAreRefusedWhileUnitsAreOverTheSlots()
	{
		GameRun run = GameRun.InLobby("Crowded", a => a.UnitMax = a.Units.Count - 1);
		run.Do("tap tab_gacha", "tap ui_premium_gacha/btn_single");
		Assert.True(GameRun.Shows("ui_popup_unit_overflow"));
		Assert.False(GameRun.Shows("ui_popup_primium"));
		Assert.Equal(10, Account(run).Cash);
	}

	[Fact]
	public void CrystalShopListsItsItemsAndTheUnpaidPurchaseIsCancelled()
	{
		GameRun run = GameRun.InLobby("Buyer");
		run.Do("tap tab_shop", "tap btn_group/btn_crystal");
		Assert.Equal("x6", Label("ui_grid/item_00/ui_crystal_count"));
		Assert.Equal(string.Format(Text("shop_price"), "55000"), Label("ui_grid/item_04/ui_price"));

		// Under 16: the monthly limit is confirmed and kept.
		run.Do("tap ui_popup_purchase_age_check/btns/btn0", "tap ui_popup_OkCancel/OnPopupOk");
		Assert.Equal("16", AppManager.GetPlayerPrefsCrypt("AgeCheck"));
		int asked = InAppBilling.Items.Count;
		run.Do("tap item_04/btn_buy");
		Assert.Equal(Text("text_purchase_over"), Label("ui_popup_common_ok/popupText"));
		run.Do("tap ui_popup_common_ok/OnPopupOk", "tap item_00/btn_buy");
		Assert.Equal(asked + 1, InAppBilling.Items.Count);
		Assert.Equal("android.crystal_6", InAppBilling.Items[asked]);
		Assert.Equal(Text("shop_payment_cancel"), Label("ui_popup_common_ok/popupText"));
		GameServerStub.Order order = Account(run).Orders[Account(run).Orders.Count - 1];
		Assert.True(order.Cancelled);
		Assert.False(order.Paid);
		Assert.Equal(10, Account(run).Cash);
	}

	[Fact]
	public void StaminaAndAUnitSlotAreBoughtWithCrystals()
	{
		GameRun run = GameRun.InLobby("Tired", a => { a.Energy = 1; a.EnergyTime = DateTime.Now.AddMinutes(5); });
		int slots = Account(run).UnitMax;
		run.Do("tap tab_shop", "tap btn_group/btn_stamina", "tap ui_popup_common_title/OnPopupOk");
		Assert.Equal(AppManager.Instance.userInfo.bc_max, Account(run).Energy);
		Assert.Equal(AppManager.Instance.userInfo.bc_max, (int)AppManager.Instance.userInfo.last_energy);
		Assert.Equal(5, Account(run).Cash);
		run.Do("tap ui_popup_simplemessage/OnPopupOk", "tap btn_group/btn_inventory", "tap ui_popup_common_title/OnPopupOk");
		Assert.Equal(slots + 5, Account(run).UnitMax);
		Assert.Equal(slots + 5, (int)AppManager.Instance.userInfo.unit_inventory_max);
		Assert.Equal(0, Account(run).Cash);

		// Out of crystals: Ok leads to the crystal shop.
		run.Do("tap ui_popup_simplemessage/OnPopupOk", "tap btn_group/btn_stamina");
		Assert.Equal(Text("crystal_is_low"), Label("ui_popup_common_OkCancel/popupText"));
		run.Do("tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.True(run.Until(() => GameRun.Shows("ui_shop_crystal")));
	}

	[Fact]
	public void FullStaminaAndFullSlotsAreNotBought()
	{
		GameRun run = GameRun.InLobby("Full", a => a.UnitMax = 100);
		run.Do("tap tab_shop", "tap btn_group/btn_stamina");
		Assert.Equal(Text("stamina_is_max"), Label("ui_popup_common_ok/popupText"));
		run.Do("tap ui_popup_common_ok/OnPopupOk", "tap btn_group/btn_inventory");
		Assert.Equal("[b]" + Text("inventory_expand_max"), Label("ui_popup_simplemessage/popupText"));
		Assert.Equal(10, Account(run).Cash);
	}
}
