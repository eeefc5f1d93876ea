// Stand-in for the game's REST game server (REST.Restful's sURL) and its data CDN (Globals.URL): a small HTTP server
// on 127.0.0.1 that the Player and the tests start (Start(dataFolder) gives its base URL; Stop ends it). It keeps its
// accounts, sessions, profiles, level scores and purchases in memory; where the setting GAME_SERVER_STATE names a file,
// it keeps the accounts and purchases there too (plain JSON, written after each POST or PUT) and reads them back at Start.
// It answers as the app's client expects:
//   POST /api/v1/login/      form username, registering, access_token, migrate_from, friends_list, platform. Finds the
//                            account by its username (the device id, or the Facebook id), makes a device account when
//                            registering without a username, or a Facebook account when registering with an access
//                            token (taking the progress of the migrate_from account); opens a session.
//                            {csrftoken, sessionid, username}. An unknown account or a token that Facebook (the
//                            Facebook stand-in) does not confirm: 401. Neither a username nor registering: 400.
//   POST /api/v1/logout/     closes the session.
//   GET  /api/v1/profile/    {gems, timestamp (Unix seconds), time (ticks, UTC), level_scores, packs,
//                            friends_max_levels (level: the friends whose highest level it is), testtag (if any)}.
//   PUT  /api/v1/profile/    {level_scores, packs}: keeps each level's best score and the packs sent. Answers the
//                            levels where it holds a better score than the one sent ({level_scores}), or {}.
//   POST /api/v1/purchase/   {item_id, certificate, transaction_id}: the store item (from the store data of the data
//                            folder) gives its gems and takes its gem cost. An item sold for money needs a receipt
//                            that the store confirms: the billing stand-in (UnityPurchasing.Purchases) must hold a
//                            paid purchase of that product with the receipt's order id, not redeemed before.
//                            {gems}; refused: 400 {error, gems}.
//   GET  /api/v1/leaderboard/?start=&end=   the friends' scores of each level from start to end (without end: to the
//                            last level a friend has scored): {"level": [{score, fbid}, ...]}, best first.
// Every /api/ call needs the app's Basic credentials (401), all but login the session cookie (401), and a POST or PUT
// the session's X-CSRFToken header (403). Any other GET is a file of the data folder (404 when it has none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;

namespace GameServer
{
	public static class Server
	{
		/// <summary>The Basic credentials of the app (Restful's network user and password).</summary>
		public static string NetworkUser = "NETWORK_USER_PLACEHOLDER";
		public static string NetworkPassword = "NETWORK_PASSWORD_PLACEHOLDER";

		/// <summary>The A/B test and cohort ("TEST-COHORT") that new accounts are put in; null: none.</summary>
		public static string TestTag;

		/// <summary>The accounts, by username.</summary>
		public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

		/// <summary>The purchases posted, in order.</summary>
		public static readonly List<Purchase> Purchases = new List<Purchase>();

		/// <summary>The requests answered, in order: "METHOD /path?query STATUS".</summary>
		public static readonly List<string> Requests = new List<string>();

		private class Session
		{
			public string Username;
			public string CsrfToken;
		}

		private class StoreItem
		{
			public int ID;
			public string UniqueName;
			public int GemReward;
			public int GemCost;
			public int CurrencyCost;
		}

		private class Reply
		{
			public int Status;
			public string ContentType;
			public byte[] Body;

			public Reply(int status, string contentType, byte[] body)
			{
				Status = status;
				ContentType = contentType;
				Body = body;
			}
		}

		private static readonly DateTime sEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly object sLock = new object();
		private static readonly Dictionary<string, Session> sSessions = new Dictionary<string, Session>();
		private static readonly HashSet<string> sRedeemed = new HashSet<string>();
		private static HttpListener sListener;
		private static string sDataFolder;
		private static string sURL;
		private static string sStateFile;

		/// <summary>The base URL while it runs ("http://127.0.0.1:PORT"), else null.</summary>
		public static string URL
		{
			get { return sURL; }
		}

		/// <summary>The folder whose files it serves.</summary>
		public static string DataFolder
		{
			get { return sDataFolder; }
		}

		/// <summary>Starts an empty server on 127.0.0.1 (on a free port when port is 0) serving the data folder's files.</summary>
		public static string Start(string dataFolder, int port = 0)
		{
			Stop();
			lock (sLock)
			{
				Accounts.Clear();
				Purchases.Clear();
				Requests.Clear();
				sSessions.Clear();
				sRedeemed.Clear();
				sStateFile = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
				if (sStateFile != null && File.Exists(sStateFile))
				{
					JObject state = JObject.Parse(File.ReadAllText(sStateFile));
					foreach (Account account in state["Accounts"].ToObject<List<Account>>())
					{
						Accounts[account.Username] = account;
					}
					Purchases.AddRange(state["Purchases"].ToObject<List<Purchase>>());
					sRedeemed.UnionWith(state["Redeemed"].ToObject<List<string>>());
				}
			}
			sDataFolder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(sDataFolder);
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			sListener = listener;
			sURL = "http://127.0.0.1:" + port;

			Thread thread = new Thread(delegate() { Listen(listener); });
			thread.IsBackground = true;
			thread.Name = "GameServer";
			thread.Start();
			return sURL;
		}

		public static void Stop()
		{
			if (sListener != null)
			{
				sListener.Close();
				sListener = null;
				sURL = null;
			}
		}

		private static void Listen(HttpListener listener)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;		// closed
				}
				ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
			}
		}

		private static void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			Reply reply;
			try
			{
				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				if (path.StartsWith("/api/"))
				{
					lock (sLock)
					{
						reply = Api(request, path, body);
						if (sStateFile != null && request.HttpMethod != "GET")
						{
							JObject state = new JObject();
							state["Accounts"] = JArray.FromObject(Accounts.Values);
							state["Purchases"] = JArray.FromObject(Purchases);
							state["Redeemed"] = JArray.FromObject(sRedeemed);
							File.WriteAllText(sStateFile, state.ToString());
						}
					}
				}
				else if (request.HttpMethod == "GET")
				{
					reply = DataFile(path);
				}
				else
				{
					reply = Error(405, "Only GET is served here");
				}
			}
			catch (Exception e)
			{
				reply = Error(500, e.Message);
			}
			lock (sLock)
			{
				Requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery + " " + reply.Status);
			}

			try
			{
				HttpListenerResponse response = context.Response;
				response.StatusCode = reply.Status;
				response.ContentType = reply.ContentType;
				response.ContentLength64 = reply.Body.Length;
				response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				response.Close();
			}
			catch (Exception)
			{
				// the app gave up on the request (Restful aborts it after its timeout)
			}
		}

		/// <summary>A file of the data folder (the CDN).</summary>
		private static Reply DataFile(string path)
		{
			string name = Uri.UnescapeDataString(path).TrimStart('/');
			string file = Path.GetFullPath(Path.Combine(sDataFolder, name));
			if (name.Length == 0 || !file.StartsWith(sDataFolder + Path.DirectorySeparatorChar) || !File.Exists(file))
			{
				return Error(404, "No file " + name);
			}
			return new Reply(200, "application/octet-stream", File.ReadAllBytes(file));
		}

		private static Reply Api(HttpListenerRequest request, string path, string body)
		{
			string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(NetworkUser + ":" + NetworkPassword));
			if (request.Headers["Authorization"] != "Basic " + credentials)
			{
				return Error(401, "The app's credentials are missing or wrong");
			}

			string call = request.HttpMethod + " " + path;
			if (call == "POST /api/v1/login/")
			{
				return Login(Form(body));
			}

			string sessionId = Cookie(request, "sessionid");
			Session session;
			if (sessionId == null || !sSessions.TryGetValue(sessionId, out session))
			{
				return Error(401, "Not logged in");
			}
			if (request.HttpMethod != "GET" && request.Headers["X-CSRFToken"] != session.CsrfToken)
			{
				return Error(403, "CSRF token missing or incorrect");
			}
			Account account = Accounts[session.Username];

			switch (call)
			{
				case "POST /api/v1/logout/":
					sSessions.Remove(sessionId);
					return new Reply(200, "application/json", new byte[0]);
				case "GET /api/v1/profile/":
					return Json(200, Profile(account));
				case "PUT /api/v1/profile/":
					return UpdateProfile(account, body);
				case "POST /api/v1/purchase/":
					return PurchaseItem(account, body);
				case "GET /api/v1/leaderboard/":
					return Leaderboard(account, request.QueryString["start"], request.QueryString["end"]);
			}
			return Error(404, "No call " + call);
		}

		private static Reply Login(Dictionary<string, string> form)
		{
			string username = Value(form, "username");
			string token = Value(form, "access_token");
			string migrateFrom = Value(form, "migrate_from");
			string friends = Value(form, "friends_list");
			bool registering = Value(form, "registering") == "true";

			if (token != null)
			{
				// Ask Facebook whose token it is (the stand-in signs its tokens)
				string owner = StandInGraph.ConfirmToken(token);
				if (owner == null || (username != null && username != owner))
				{
					return Error(401, "Facebook does not confirm the access token");
				}
				username = owner;
			}

			Account account;
			if (username == null)
			{
				if (!registering)
				{
					return Error(400, "A username, or registering, is needed");
				}
				account = NewAccount(Guid.NewGuid().ToString("N"));
			}
			else if (registering)
			{
				if (token == null)
				{
					return Error(400, "Registering a Facebook account needs its access token");
				}
				bool made = !Accounts.TryGetValue(username, out account);
				if (made)
				{
					account = NewAccount(username);
				}
				account.FacebookID = username;
				Account from;
				if (migrateFrom != null && Accounts.TryGetValue(migrateFrom, out from) && from != account)
				{
					if (made)
					{
						account.Gems = from.Gems;
						account.TestTag = from.TestTag;
					}
					account.Merge(from);
				}
			}
			else if (!Accounts.TryGetValue(username, out account))
			{
				return Error(401, "No account " + username);
			}

			if (friends != null)
			{
				account.Friends = new List<string>(friends.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			}
			if (Value(form, "platform") != null)
			{
				account.Platform = Value(form, "platform");
			}

			Session session = new Session();
			session.Username = account.Username;
			session.CsrfToken = Guid.NewGuid().ToString("N");
			string sessionId = Guid.NewGuid().ToString("N");
			sSessions[sessionId] = session;

			JObject reply = new JObject();
			reply["csrftoken"] = session.CsrfToken;
			reply["sessionid"] = sessionId;
			reply["username"] = account.Username;
			return Json(200, reply);
		}

		private static Account NewAccount(string username)
		{
			Account account = new Account(username);
			account.TestTag = TestTag;
			Accounts[username] = account;
			return account;
		}

		private static JObject Profile(Account account)
		{
			DateTime now = DateTime.UtcNow;
			JObject profile = new JObject();
			profile["gems"] = account.Gems;
			profile["timestamp"] = (int)(now - sEpoch).TotalSeconds;
			profile["time"] = now.Ticks;
			profile["level_scores"] = JObject.FromObject(account.LevelScores);
			profile["packs"] = JObject.FromObject(account.Packs);

			JObject maxLevels = new JObject();
			foreach (Account friend in FriendsOf(account))
			{
				int level = friend.MaxLevel;
				if (level > 0)
				{
					string key = level.ToString(CultureInfo.InvariantCulture);
					if (maxLevels[key] == null)
					{
						maxLevels[key] = new JArray();
					}
					((JArray)maxLevels[key]).Add(friend.FacebookID);
				}
			}
			profile["friends_max_levels"] = maxLevels;

			if (account.TestTag != null)
			{
				profile["testtag"] = account.TestTag;
			}
			return profile;
		}

		private static Reply UpdateProfile(Account account, string body)
		{
			JObject data = Parse(body);
			if (data == null)
			{
				return Error(400, "The profile is not JSON");
			}

			JObject newer = new JObject();
			JObject scores = data["level_scores"] as JObject;
			if (scores != null)
			{
				foreach (JProperty score in scores.Properties())
				{
					int sent = (int)score.Value;
					int kept;
					if (account.LevelScores.TryGetValue(score.Name, out kept) && kept > sent)
					{
						newer[score.Name] = kept;
					}
					else
					{
						account.LevelScores[score.Name] = sent;
					}
				}
			}
			JObject packs = data["packs"] as JObject;
			if (packs != null)
			{
				foreach (JProperty pack in packs.Properties())
				{
					account.Packs[pack.Name] = (int)pack.Value;
				}
			}

			JObject reply = new JObject();
			if (newer.Count > 0)
			{
				reply["level_scores"] = newer;
			}
			return Json(200, reply);
		}

		private static Reply PurchaseItem(Account account, string body)
		{
			JObject data = Parse(body);
			if (data == null || data["item_id"] == null || data["item_id"].Type != JTokenType.Integer)
			{
				return Error(400, "The purchase has no item_id");
			}

			Purchase purchase = new Purchase();
			purchase.Username = account.Username;
			purchase.ItemID = (int)data["item_id"];
			purchase.TransactionID = (string)data["transaction_id"];
			purchase.Certificate = data["certificate"] == null ? null : data["certificate"].ToString(Formatting.None);
			Purchases.Add(purchase);

			List<StoreItem> store = ReadStore();
			if (store == null)
			{
				purchase.Reason = "The server has no store data";
				purchase.Gems = account.Gems;
				return Error(500, purchase.Reason);
			}
			StoreItem item = store.Find(delegate(StoreItem i) { return i.ID == purchase.ItemID; });
			if (item == null)
			{
				purchase.Reason = "No store item " + purchase.ItemID;
			}
			else if (item.CurrencyCost > 0)
			{
				purchase.Reason = CheckReceipt(item, data["certificate"], purchase.TransactionID);
			}
			if (purchase.Reason == null && account.Gems < item.GemCost)
			{
				purchase.Reason = "Not enough gems";
			}

			if (purchase.Reason == null)
			{
				account.Gems += item.GemReward - item.GemCost;
				if (item.CurrencyCost > 0)
				{
					sRedeemed.Add(purchase.TransactionID);
				}
				purchase.Accepted = true;
			}
			purchase.Gems = account.Gems;

			JObject reply = new JObject();
			if (purchase.Reason != null)
			{
				reply["error"] = purchase.Reason;
			}
			reply["gems"] = account.Gems;
			return Json(purchase.Accepted ? 200 : 400, reply);
		}

		/// <summary>Checks a receipt with the store; the reason it fails, or null.</summary>
		private static string CheckReceipt(StoreItem item, JToken certificate, string transactionId)
		{
			JObject receipt = certificate as JObject;
			if (receipt == null && certificate != null && certificate.Type == JTokenType.String)
			{
				receipt = Parse((string)certificate);
			}
			if (receipt == null || transactionId == null)
			{
				return "A purchase for money needs its receipt and transaction id";
			}
			if (receipt["json"] != null)
			{
				// Google Play's form: {"json": purchase data, "signature": ...}
				receipt = receipt["json"].Type == JTokenType.String ? Parse((string)receipt["json"]) : receipt["json"] as JObject;
				if (receipt == null)
				{
					return "The receipt's purchase data is not JSON";
				}
			}
			string orderId = (string)receipt["orderId"];
			string productId = (string)receipt["productId"];
			if (orderId != transactionId)
			{
				return "The receipt is not for transaction " + transactionId;
			}
			if (sRedeemed.Contains(orderId))
			{
				return "Transaction " + orderId + " was redeemed before";
			}
			PurchaseRecord paid = null;
			foreach (PurchaseRecord record in UnityPurchasing.Purchases.ToArray())
			{
				if (record.Paid && record.TransactionID == orderId && record.StoreSpecificId == productId)
				{
					paid = record;
				}
			}
			if (paid == null)
			{
				return "The store has no paid purchase " + orderId + " of " + productId;
			}
			if (paid.ProductId != item.UniqueName)
			{
				return "The receipt is for " + paid.ProductId + ", not " + item.UniqueName;
			}
			return null;
		}

		/// <summary>The store's items, from the data folder's store data (the file its manifest names, else StoreData.txt).</summary>
		private static List<StoreItem> ReadStore()
		{
			string file = Path.Combine(sDataFolder, "StoreData.txt");
			string manifestFile = Path.Combine(sDataFolder, "ManifestData.txt");
			if (File.Exists(manifestFile))
			{
				JObject manifest = Parse(File.ReadAllText(manifestFile));
				JObject paths = manifest == null ? null : manifest["DataPaths"] as JObject;
				if (paths != null && paths["Store"] != null && File.Exists(Path.Combine(sDataFolder, (string)paths["Store"])))
				{
					file = Path.Combine(sDataFolder, (string)paths["Store"]);
				}
			}
			JObject data = File.Exists(file) ? Parse(File.ReadAllText(file)) : null;
			if (data == null || !(data["Items"] is JArray))
			{
				return null;
			}

			List<StoreItem> items = new List<StoreItem>();
			foreach (JToken entry in (JArray)data["Items"])
			{
				StoreItem item = new StoreItem();
				item.ID = (int)entry["ID"];
				item.UniqueName = (string)entry["UniqueName"];
				item.GemReward = Amount(entry["Rewards"], "Gem");
				item.GemCost = Amount(entry["Costs"], "Gem");
				item.CurrencyCost = Amount(entry["Costs"], "Currency");
				items.Add(item);
			}
			return items;
		}

		/// <summary>The quantity of a resource (RCRID, by name) in a list of {ID, Quantity}.</summary>
		private static int Amount(JToken list, string resource)
		{
			int amount = 0;
			if (list is JArray)
			{
				foreach (JToken entry in (JArray)list)
				{
					if ((string)entry["ID"] == resource)
					{
						amount += (int)entry["Quantity"];
					}
				}
			}
			return amount;
		}

		private static Reply Leaderboard(Account account, string startText, string endText)
		{
			int start;
			int end = -1;
			if (!int.TryParse(startText, out start) || (endText != null && !int.TryParse(endText, out end)))
			{
				return Error(400, "start and end must be numbers");
			}

			List<Account> friends = FriendsOf(account);
			if (end == -1)
			{
				end = start;
				foreach (Account friend in friends)
				{
					end = Math.Max(end, friend.MaxLevel);
				}
			}

			JObject reply = new JObject();
			for (int level = start; level <= end; level++)
			{
				string key = level.ToString(CultureInfo.InvariantCulture);
				List<Account> scored = friends.FindAll(delegate(Account f) { return f.LevelScores.ContainsKey(key) && f.LevelScores[key] > 0; });
				scored.Sort(delegate(Account a, Account b) { return b.LevelScores[key].CompareTo(a.LevelScores[key]); });
				JArray leaders = new JArray();
				foreach (Account friend in scored)
				{
					JObject leader = new JObject();
					leader["score"] = friend.LevelScores[key];
					leader["fbid"] = friend.FacebookID;
					leaders.Add(leader);
				}
				reply[key] = leaders;
			}
			return Json(200, reply);
		}

		/// <summary>The Facebook accounts that are the account's friends (in its list, or it in theirs).</summary>
		private static List<Account> FriendsOf(Account account)
		{
			List<Account> friends = new List<Account>();
			foreach (Account other in Accounts.Values)
			{
				if (other != account && other.FacebookID != null
					&& (account.Friends.Contains(other.FacebookID) || (account.FacebookID != null && other.Friends.Contains(account.FacebookID))))
				{
					friends.Add(other);
				}
			}
			return friends;
		}

		/// <summary>The fields of a form body (name=value&amp;...).</summary>
		private static Dictionary<string, string> Form(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
				{
					form[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}
			return form;
		}

		private static string Value(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) && value.Length > 0 ? value : null;
		}

		private static string Cookie(HttpListenerRequest request, string name)
		{
			string header = request.Headers["Cookie"];
			if (header != null)
			{
				foreach (string pair in header.Split(';'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0 && pair.Substring(0, eq).Trim() == name)
					{
						return pair.Substring(eq + 1).Trim().Trim('"');
					}
				}
			}
			return null;
		}

		private static JObject Parse(string json)
		{
			try
			{
				return JToken.Parse(json) as JObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static Reply Json(int status, JObject json)
		{
			return new Reply(status, "application/json", Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
		}

		private static Reply Error(int status, string message)
		{
			JObject error = new JObject();
			error["error"] = message;
			return Json(status, error);
		}
	}
}
