// Stand-in for the game's web server: its product table, answered to profile:GetProductInfo and used to grant
// validated purchases. Ids are the store SKUs the scripts use (IAPProductManager): gold packs per nation,
// bundles (a unit, gold and silver at a discount), the two nation products, the gold-to-silver exchange packs,
// and the unit offers "1".."4" (a unit code without its nation letter and its gold price).
using System.Text.Json.Nodes;

public partial class GameServer {
	const string Sku = "com.fenverix.rts.2d.iap.";

	static JsonObject DefaultProducts() {
		JsonObject p = new JsonObject();
		double[] prices = { 0.99, 4.99, 9.99, 19.99, 49.99 };
		int[] golds = { 10, 55, 120, 250, 650 };
		for (int i = 0; i < 5; i++) {
			p[Sku + "diamond." + (i + 1)] = new JsonObject { ["price"] = prices[i], ["gold"] = golds[i] };
			p[Sku + "diamond." + (i + 6)] = new JsonObject { ["price"] = prices[i], ["gold"] = golds[i] };
		}
		string[] units = { "AT1", "AF1", "AF5", "GT1", "GF1", "GF5" };
		for (int i = 0; i < 6; i++) {
			p[Sku + "bundle." + (i + 1)] = new JsonObject { ["price"] = 2.99 + 2 * (i % 3), ["gold"] = 50 * (i % 3 + 1),
				["silver"] = 5000 * (i % 3 + 1), ["Unit"] = units[i], ["scale"] = "50%" };
		}
		p[Sku + "usa"] = new JsonObject { ["price"] = 1.99, ["gold"] = 0 };
		p[Sku + "ger"] = new JsonObject { ["price"] = 1.99, ["gold"] = 0 };
		p[Sku + "gold.1"] = new JsonObject { ["gold"] = 10, ["silver"] = 1000 };
		p[Sku + "gold.2"] = new JsonObject { ["gold"] = 50, ["silver"] = 5500 };
		p[Sku + "gold.3"] = new JsonObject { ["gold"] = 100, ["silver"] = 12000 };
		string[] offers = { "T1", "F1", "F5", "E1" };
		for (int i = 0; i < 4; i++) p[(i + 1).ToString()] = new JsonObject { ["Unit"] = offers[i], ["gold"] = 80 + 20 * i };
		return p;
	}
}
