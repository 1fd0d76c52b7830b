// Stand-in for the game server's shop and billing commands: the crystal products, purchase orders
// (created and cancelled, never paid: the store stand-in answers unpaid), the monthly amount, and
// stamina and unit slots bought with crystals.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		const int SlotsPerPurchase = 5;
		/// <summary>Monthly purchase limits (in the price's currency) for buyers under 16 and under 19.</summary>
		const int Minors16Limit = 50000;
		const int Minors19Limit = 70000;

		/// <summary>The crystal products: no, store item code, crystals, bonus crystals, price.</summary>
		static readonly object[][] Products = {
			new object[] { 1, "crystal_6", 6, 0, "1200" },
			new object[] { 2, "crystal_30", 30, 2, "5900" },
			new object[] { 3, "crystal_60", 60, 6, "11000" },
			new object[] { 4, "crystal_120", 120, 15, "22000" },
			new object[] { 5, "crystal_310", 310, 50, "55000" },
		};

		void AddShopCommands()
		{
			Add("EX_GAME_CRYSTAL_INFO", false, c =>
			{
				int system = c.Int("purchase_system");
				Require(system == 1 || system == 2, ApiErrorType.ParamNotValidError, "Unknown store.");
				ApiCrystalProduct product = new ApiCrystalProduct();
				product.is_event = false;
				product.close_date = Now.Date;
				product.minors16 = Minors16Limit;
				product.minors19 = Minors19Limit;
				product.crystal_info = Products.Select(p => CrystalItem(p, system)).ToList();
				return new JObject { { "crystal_tbl", ToJson(product) } };
			});
			Add("EX_PURCHASE_CRYSTAL_PREORDER", true, c =>
			{
				int system = c.Int("purchase_system"), no = c.Int("no");
				Require(system == 1 || system == 2, ApiErrorType.ParamNotValidError, "Unknown store.");
				Require(Products.Any(p => (int)p[0] == no), ApiErrorType.NotExistsData, "No such product.");
				Order order = new Order { OrderNo = "ORD" + (State.NextOrderNo++).ToString("D8"), ProductNo = no, PurchaseSystem = system, Created = Now };
				c.User.Orders.Add(order);
				return new JObject { { "order_no", order.OrderNo } };
			});
			Add("EX_PURCHASE_CRYSTAL_ORDER", true, c =>
			{
				Order order = OpenOrder(c.User, c.Str("order_no"));
				// The store stand-in never pays, so no receipt can be verified and no order completes.
				throw new ApiError(ApiErrorType.WrongData, "The payment for order " + order.OrderNo + " could not be verified.");
			});
			Add("EX_PURCHASE_CRYSTAL_CANCEL", true, c =>
			{
				OpenOrder(c.User, c.Str("order_no")).Cancelled = true;
				return null;
			});
			Add("EX_PURCHASE_MONTHLY_AMOUNT", true, c =>
			{
				DateTime month = new DateTime(Now.Year, Now.Month, 1);
				int amount = c.User.Orders.Where(o => o.Paid && o.Created >= month)
					.Sum(o => int.Parse((string)Products.First(p => (int)p[0] == o.ProductNo)[4]));
				return new JObject { { "purchase_amount", amount } };
			});
			Add("EX_GAME_BATTLECOST_PURCHASE", true, c =>
			{
				Account acc = c.User;
				RecoverEnergy(acc);
				Require(acc.Energy < MaxEnergy(acc), ApiErrorType.ImpossibleRequest, "Your stamina is already full.");
				SpendCash(acc, Tables.Config.ap_buy_crystal);
				acc.Energy = MaxEnergy(acc);
				return new JObject { { "user_tbl", UserTbl(acc) } };
			});
			Add("EX_GAME_UNITSLOT_PURCHASE", true, c =>
			{
				Account acc = c.User;
				Require(acc.UnitMax < Tables.Config.inventory_max, ApiErrorType.OverflowData, "Your unit slots are at the maximum.");
				SpendCash(acc, Tables.Config.inventory_buy_crystal);
				acc.UnitMax = Math.Min(acc.UnitMax + SlotsPerPurchase, Tables.Config.inventory_max);
				return new JObject { { "user_tbl", UserTbl(acc) } };
			});
		}

		static ApiCrystalItem CrystalItem(object[] p, int system)
		{
			ApiCrystalItem item = new ApiCrystalItem();
			item.no = (int)p[0];
			item.item_code = (system == 1 ? "ios." : "android.") + (string)p[1];
			item.volume = (int)p[2];
			item.bonus = (int)p[3];
			item.price = (string)p[4];
			return item;
		}

		Order OpenOrder(Account acc, string orderNo)
		{
			Order order = acc.Orders.Find(o => o.OrderNo == orderNo);
			Require(order != null && !order.Cancelled && !order.Paid, ApiErrorType.NotExistsData, "No open order " + orderNo + ".");
			return order;
		}
	}
}
