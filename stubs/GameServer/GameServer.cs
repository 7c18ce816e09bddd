// Stand-in for the game's web server: a plain loopback HTTP server speaking the scripts' encrypted JSON-RPC
// (see UserWWWService), keeping each user's profile per country in a file and answering from what was stored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public partial class GameServer {
	// Profile fields the client stores as numbers; every other posted field is kept as the string it was sent as.
	static readonly string[] IntFields = { "gold", "silver", "exp", "rankCredit", "totalTime", "totalOnline", "winOnline", "loseOnline",
		"totalOffline", "winOffline", "loseOffline", "gameTime", "killOnline", "killOffline", "adShow" };

	readonly HttpListener listener = new HttpListener();
	readonly string profileKey;
	readonly string storePath;
	// Each session token with the server time it was last used; a session idle longer than SessionLifetime has lapsed.
	readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
	double elapsed;
	JsonObject store;
	Thread thread;

	/// <summary>The client version this server serves; any other gets error -32002.</summary>
	public string Version;
	/// <summary>Profile values of a new country profile; armyData per country code gets the starter units, one of each category.</summary>
	public Dictionary<int, string> StarterArmy = new Dictionary<int, string> {
		{ 1, "{\"AE1\":\"0,1\",\"AT1\":\"0,1\",\"AF1\":\"0,1\"}" }, { 3, "{\"GE1\":\"0,1\",\"GT1\":\"0,1\",\"GF1\":\"0,1\"}" } };
	public int StartGold = 30, StartSilver = 3000;
	/// <summary>Product table answered to profile:GetProductInfo and used by profile:validationReceipt: id → {price, gold, …} (GameServer.Products.cs).</summary>
	public JsonObject Products = DefaultProducts();
	/// <summary>VS-points reward tiers by rewardId (WinPointsUI's five): the day's points each needs, the gold or silver it brings.</summary>
	public JsonArray VsRewards = new JsonArray(
		new JsonObject { ["point"] = 20, ["silver"] = 2000 }, new JsonObject { ["point"] = 40, ["gold"] = 5 },
		new JsonObject { ["point"] = 60, ["silver"] = 5000 }, new JsonObject { ["point"] = 80, ["gold"] = 10 },
		new JsonObject { ["point"] = 100, ["gold"] = 20 });
	public TimeSpan SessionLifetime = TimeSpan.FromMinutes(20);

	/// <summary>The server's clock moves on by this much (the client was away meanwhile).</summary>
	public void Elapse(double seconds) {
		lock (store) elapsed += seconds;
	}

	DateTime Now { get { return DateTime.UtcNow.AddSeconds(elapsed); } }

	public GameServer(int port, string version, string profileKey, string dataFolder) {
		Version = version;
		this.profileKey = profileKey;
		Directory.CreateDirectory(dataFolder);
		storePath = Path.Combine(dataFolder, "server-profiles.json");
		store = File.Exists(storePath) ? JsonNode.Parse(File.ReadAllText(storePath)).AsObject() : new JsonObject { ["profiles"] = new JsonObject(), ["orders"] = new JsonObject() };
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
	}

	public void Start() {
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true };
		thread.Start();
	}

	public void Stop() {
		listener.Close();
	}

	void Serve() {
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { return; }
			string reply;
			try {
				string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				var form = System.Web.HttpUtility.ParseQueryString(body);
				reply = Util.PassportEncrypt(Handle(form["Data"], form["Token"], ctx.Request.Url.AbsolutePath), profileKey);
			} catch (Exception e) {
				ctx.Response.StatusCode = 500;
				reply = e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	/// <summary>Answers one JSON-RPC request (the decrypted Data field) and returns the reply's JSON.</summary>
	public string Handle(string data, string token, string path) {
		JsonObject req = JsonNode.Parse(Util.PassportDecrypt(data, profileKey)).AsObject();
		string method = (string)req["method"];
		JsonObject p = JsonNode.Parse((string)req["params"] ?? "{}").AsObject();
		var reply = new JsonObject { ["id"] = (string)req["id"] };
		lock (store) {
			try {
				if (method == "Profile:getVersion") {
					if ((string)p["Version"] != Version) throw new RpcError(-32002, "Version not match");
					string t = Guid.NewGuid().ToString("N");
					tokens[t] = Now;
					reply["result"] = t;
				} else {
					DateTime used;
					if (token == null || !tokens.TryGetValue(token, out used) || Now - used > SessionLifetime) throw new RpcError(-32014, "Login expired");
					tokens[token] = Now;
					reply["result"] = Call(method, p, token);
					File.WriteAllText(storePath, store.ToJsonString());
				}
			} catch (RpcError e) {
				reply["error"] = new JsonObject { ["code"] = e.Code, ["message"] = e.Message };
			}
		}
		return reply.ToJsonString();
	}

	JsonNode Call(string method, JsonObject p, string token) {
		JsonObject profiles = store["profiles"].AsObject(), orders = store["orders"].AsObject();
		string userId = (string)p["userId"];
		JsonObject user = profiles[userId] as JsonObject;
		if (user == null) profiles[userId] = user = new JsonObject();
		string country = (string)p["country"];
		JsonObject profile = user[country] as JsonObject;
		switch (method.ToLowerInvariant()) {
		case "profile:getplayercountrys":
			return new JsonArray(user.Select(c => (JsonNode)new JsonObject { ["country"] = int.Parse(c.Key) }).ToArray());
		case "profile:getuserdata":
			if (profile == null) throw new RpcError(-32001, "No user data");
			return profile.DeepClone();
		case "profile:getorcreateuserdata":
			if (profile == null) user[country] = profile = NewProfile(int.Parse(country));
			return profile.DeepClone();
		case "profile:synplayerdata":
			if (profile == null) throw new RpcError(-32001, "No user data");
			if (p["wantPostData"] != null) {
				foreach (var kv in JsonNode.Parse((string)p["wantPostData"]).AsObject()) {
					string v = kv.Value?.ToString();
					// Rating gained counts as VS points of the day.
					if (kv.Key == "rankCredit") {
						VsDay(profile);
						profile["vsPoint"] = (int)profile["vsPoint"] + Math.Max(0, int.Parse(v) - ((int?)profile["rankCredit"] ?? 0));
					}
					profile[kv.Key] = IntFields.Contains(kv.Key) ? JsonValue.Create(int.Parse(v)) : JsonValue.Create(v);
				}
			}
			return profile.DeepClone();
		case "profile:getplaygametime":
			return new JsonArray(user.Select(c => (JsonNode)new JsonObject { ["country"] = int.Parse(c.Key), ["gameTime"] = c.Value["gameTime"]?.DeepClone() ?? 0 }).ToArray());
		case "profile:getleaderboarddata": {
			string field = (string)p["sortField"];
			var all = profiles.SelectMany(u => u.Value.AsObject().Select(c => (userId: u.Key, country: c.Key, profile: c.Value.AsObject())))
				.OrderByDescending(e => (int?)e.profile[field] ?? 0).ToList();
			int mine = int.Parse((string)p["sortValue"] ?? "0");
			var rows = new JsonArray(all.Take(50).Select(e => (JsonNode)new JsonObject { ["userId"] = e.userId, ["country"] = int.Parse(e.country),
				["userAlias"] = e.profile["userAlias"]?.DeepClone(), [field] = e.profile[field]?.DeepClone() ?? 0 }).ToArray());
			return new JsonObject { ["rank"] = 1 + all.Count(e => ((int?)e.profile[field] ?? 0) > mine), ["allPlayers"] = rows, ["friends"] = new JsonArray() };
		}
		case "profile:getproductinfo":
			return Products.ToJsonString();
		case "profile:validationreceipt": {
			if (profile == null) throw new RpcError(-32001, "No user data");
			JsonObject receipt = JsonNode.Parse((string)p["receiptId"]).AsObject();
			JsonObject product = Products[(string)receipt["productId"]] as JsonObject;
			string order = (string)receipt["orderId"];
			if (product == null || string.IsNullOrEmpty((string)p["signature"]) || orders[order] != null) throw new RpcError(-32010, "Receipt not valid");
			orders[order] = userId;
			profile["gold"] = ((int?)profile["gold"] ?? 0) + int.Parse(product["gold"].ToString());
			// A bundle also brings silver and its unit.
			if (product["silver"] != null) profile["silver"] = ((int?)profile["silver"] ?? 0) + int.Parse(product["silver"].ToString());
			if (product["Unit"] != null) {
				JsonObject army = JsonNode.Parse((string)profile["armyData"] ?? "{}").AsObject();
				string unit = (string)product["Unit"], had = (string)army[unit];
				army[unit] = (had == null ? "0" : had.Split(',')[0]) + ",1";
				profile["armyData"] = army.ToJsonString();
			}
			// A nation product makes that nation the user's: its starting profile.
			string nation = product["country"]?.ToString();
			if (nation != null && user[nation] == null) user[nation] = NewProfile(int.Parse(nation));
			return profile.DeepClone();
		}
		case "profile:getvsrewardinfo":
			if (profile == null) throw new RpcError(-32001, "No user data");
			VsDay(profile);
			return new JsonObject { ["point"] = profile["vsPoint"].DeepClone(), ["vsReward"] = profile["vsReward"].DeepClone(),
				["resetTime"] = DayStart().AddDays(1).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
		case "profile:getvsreward": {
			if (profile == null) throw new RpcError(-32001, "No user data");
			VsDay(profile);
			string[] claimed = ((string)profile["vsReward"]).Split(',');
			int id;
			if (!int.TryParse(p["rewardId"]?.ToString(), out id) || id < 0 || id >= VsRewards.Count || claimed[id] != "0"
				|| (int)profile["vsPoint"] < (int)VsRewards[id]["point"]) throw new RpcError(-32011, "Reward not available");
			claimed[id] = "1";
			profile["vsReward"] = string.Join(",", claimed);
			profile["gold"] = ((int?)profile["gold"] ?? 0) + ((int?)VsRewards[id]["gold"] ?? 0);
			profile["silver"] = ((int?)profile["silver"] ?? 0) + ((int?)VsRewards[id]["silver"] ?? 0);
			return new JsonObject { ["gold"] = profile["gold"].DeepClone(), ["silver"] = profile["silver"].DeepClone() };
		}
		case "profile:checklogin":
			return "ok";
		case "profile:logout":
			tokens.Remove(token);
			return "ok";
		}
		throw new RpcError(-32601, "Method not found");
	}

	JsonObject NewProfile(int country) {
		var profile = new JsonObject { ["country"] = country };
		foreach (string f in IntFields) profile[f] = 0;
		profile["gold"] = StartGold;
		profile["silver"] = StartSilver;
		profile["adShow"] = 1;
		string army;
		profile["armyData"] = StarterArmy.TryGetValue(country, out army) ? army : "{}";
		profile["missionData"] = "{}";
		profile["techData"] = "{}";
		profile["achievementRec"] = "{}";
		return profile;
	}

	// The daily reset: 00:00, server time (UTC).
	DateTime DayStart() {
		return Now.Date;
	}

	// A profile's VS day (points earned, the five tiers' claim flags) starts again after each daily reset.
	void VsDay(JsonObject profile) {
		string day = DayStart().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		if ((string)profile["vsDay"] == day) return;
		profile["vsDay"] = day;
		profile["vsPoint"] = 0;
		profile["vsReward"] = "0,0,0,0,0";
	}

	class RpcError : Exception {
		public int Code;
		public RpcError(int code, string message) : base(message) { Code = code; }
	}
}
