// Stand-in for the game's web server: its product table, answered to profile:GetProductInfo and used to grant
// validated purchases. Ids are the store SKUs the scripts map their packs to (IAPProductManager): gold packs per
// nation, bundles (a unit, gold and silver at a discount), the two nation products (each naming its nation), the
// gold-to-silver exchange packs, and the unit offers "1".."4" (a unit code without its nation letter, its gold price).
using System.Text.Json.Nodes;

public partial class GameServer {
	static JsonObject DefaultProducts() {
		JsonObject p = new JsonObject();
		double[] prices = { 0.99, 4.99, 9.99, 19.99, 49.99 };
		int[] golds = { 10, 55, 120, 250, 650 };
		string[] units = { "AE2", "AF5", "AF5", "GE2", "GF5", "GF5" };
		IAPProductManager skus = IAPProductManager.Inst;
		Country[] nations = { Country.USA, Country.DE };
		for (int n = 0; n < 2; n++) {
			skus.ResetProductData(nations[n]);
			for (int i = 0; i < 5; i++) {
				p[skus.GetProductIdentifier(IAPProductName.DiamondPack1 + i)] = new JsonObject { ["price"] = prices[i], ["gold"] = golds[i] };
			}
			for (int i = 0; i < 3; i++) {
				p[skus.GetProductIdentifier(IAPProductName.BundlePack1 + i)] = new JsonObject { ["price"] = 2.99 + 2 * i, ["gold"] = 50 * (i + 1),
					["silver"] = 5000 * (i + 1), ["Unit"] = units[3 * n + i], ["scale"] = "50%" };
			}
		}
		p[skus.GetProductIdentifier(IAPProductName.CountryUSA)] = new JsonObject { ["price"] = 1.99, ["gold"] = 0, ["country"] = (int)Country.USA };
		p[skus.GetProductIdentifier(IAPProductName.CountryDE)] = new JsonObject { ["price"] = 1.99, ["gold"] = 0, ["country"] = (int)Country.DE };
		int[] exchangeGold = { 10, 50, 100 }, exchangeSilver = { 1000, 5500, 12000 };
		for (int i = 0; i < 3; i++) {
			p[skus.GetExchangeProducIdentifier(ExchangePack.SilverPack1 + i)] = new JsonObject { ["gold"] = exchangeGold[i], ["silver"] = exchangeSilver[i] };
		}
		string[] offers = { "E2", "F1", "F5", "E1" };
		for (int i = 0; i < 4; i++) p[(i + 1).ToString()] = new JsonObject { ["Unit"] = offers[i], ["gold"] = 80 + 20 * i };
		return p;
	}
}
