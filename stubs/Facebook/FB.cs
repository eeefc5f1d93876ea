// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB (init, app events, login and logout, Graph API calls,
// feed share, app requests, app invites), AccessToken, Utilities and the SDK's delegates. Login succeeds as the
// stand-in user of StandInGraph, whose table also answers the Graph API calls; with the setting
// FACEBOOK_STANDIN_LOGIN=cancel the user closes the login dialog instead. As the SDK keeps its token on the device,
// the login is kept in persistentDataPath/FacebookStandInLogin.txt, and Init takes it back on the next start.
// Everything the game sends is kept in FB's public lists (app events, requests and invites are also logged,
// Debug.Log, as are the Graph API calls). All callbacks but Init's are called at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public static class FB
	{
		/// <summary>An app event that the game logged (LogAppEvent, LogPurchase, ActivateApp).</summary>
		public class AppEvent
		{
			public string Name;
			public float? ValueToSum;
			public Dictionary<string, object> Parameters;

			public override string ToString()
			{
				List<string> parts = new List<string>();
				foreach (KeyValuePair<string, object> p in Parameters)
				{
					parts.Add(p.Key + "=" + p.Value);
				}
				return Name + (ValueToSum.HasValue ? " " + ValueToSum.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty) + " {" + string.Join(", ", parts) + "}";
			}
		}

		/// <summary>A post that the game shared through the feed dialog.</summary>
		public class FeedShareItem
		{
			public string ToId;
			public Uri Link;
			public string LinkName;
			public string LinkCaption;
			public string LinkDescription;
			public Uri Picture;
			public string MediaSource;
			public string PostId;
		}

		/// <summary>A request that the game sent to friends through the app request dialog.</summary>
		public class AppRequestItem
		{
			public string Message;
			public List<string> To;
			public string Data;
			public string Title;
			public string RequestId;
		}

		/// <summary>An invite that the game sent through the app invite dialog.</summary>
		public class AppInviteItem
		{
			public Uri AppLinkUrl;
			public Uri PreviewImageUrl;
		}

		/// <summary>The app events, in the order they were logged.</summary>
		public static readonly List<AppEvent> AppEvents = new List<AppEvent>();

		/// <summary>The feed shares, in the order they were posted.</summary>
		public static readonly List<FeedShareItem> FeedShares = new List<FeedShareItem>();

		/// <summary>The app requests, in the order they were sent.</summary>
		public static readonly List<AppRequestItem> AppRequests = new List<AppRequestItem>();

		private static int sNextId = 1;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>Initializes the SDK. As the SDK's native side does, it answers on a later frame, through the
		/// "UnityFacebookSDKPlugin" object, with the login kept from the last start. The stand-in shows no Facebook
		/// screens, so onHideUnity is never called.</summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			UnityEngine.GameObject plugin = new UnityEngine.GameObject("UnityFacebookSDKPlugin");
			plugin.AddComponent<Plugin>().OnInitComplete = onInitComplete;
		}

		/// <summary>The SDK's object that gets the native side's answers.</summary>
		private class Plugin : UnityEngine.MonoBehaviour
		{
			public InitDelegate OnInitComplete;

			void Update()
			{
				if (System.IO.File.Exists(LoginFile))
				{
					string[] login = System.IO.File.ReadAllLines(LoginFile);
					AccessToken.CurrentAccessToken = new AccessToken(login[0], StandInGraph.ConfirmToken(login[0]), login[1].Split(','));
				}
				Destroy(gameObject);
				if (OnInitComplete != null)
				{
					OnInitComplete();
				}
			}
		}

		/// <summary>Logs the app's activation, as the SDK does with its own app event.</summary>
		public static void ActivateApp()
		{
			LogAppEvent("fb_mobile_activate_app", null, null);
		}

		public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
		{
			AppEvent appEvent = new AppEvent();
			appEvent.Name = logEvent;
			appEvent.ValueToSum = valueToSum;
			appEvent.Parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
			AppEvents.Add(appEvent);
			UnityEngine.Debug.Log("[Facebook] app event " + appEvent);
		}

		/// <summary>Logs a purchase as the SDK's purchase app event, with the currency among its parameters.</summary>
		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			Dictionary<string, object> withCurrency = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
			withCurrency["fb_currency"] = currency;
			LogAppEvent("fb_mobile_purchase", logPurchase, withCurrency);
		}

		/// <summary>Logs in as the stand-in user, who grants every permission asked for.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (Environment.GetEnvironmentVariable("FACEBOOK_STANDIN_LOGIN") == "cancel")
			{
				if (callback != null)
				{
					callback(Result.Cancel());
				}
				return;
			}
			StandInGraph.User me = StandInGraph.Me;
			List<string> granted = new List<string>(permissions);
			string token = StandInGraph.IssueToken(me.Id);
			AccessToken.CurrentAccessToken = new AccessToken(token, me.Id, granted);
			System.IO.Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
			System.IO.File.WriteAllLines(LoginFile, new string[] { token, string.Join(",", granted) });

			Dictionary<string, object> response = new Dictionary<string, object>();
			response["user_id"] = me.Id;
			response["access_token"] = token;
			response["granted_permissions"] = new List<object>(granted);
			response["declined_permissions"] = new List<object>();
			if (callback != null)
			{
				callback(new Result(response));
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			System.IO.File.Delete(LoginFile);
		}

		private static string LoginFile
		{
			get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookStandInLogin.txt"); }
		}

		/// <summary>Asks the Graph API; the stand-in answers from StandInGraph's table.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result result = StandInGraph.Get(query);
			UnityEngine.Debug.Log("[Facebook] Graph " + method + " " + query);
			if (callback != null)
			{
				callback(result);
			}
		}

		/// <summary>Posts to the stand-in user's feed: the post is kept in FeedShares and its id is answered.</summary>
		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			FeedShareItem item = new FeedShareItem();
			item.ToId = toId;
			item.Link = link;
			item.LinkName = linkName;
			item.LinkCaption = linkCaption;
			item.LinkDescription = linkDescription;
			item.Picture = picture;
			item.MediaSource = mediaSource;
			item.PostId = StandInGraph.Me.Id + "_" + sNextId++;
			FeedShares.Add(item);

			Dictionary<string, object> response = new Dictionary<string, object>();
			response["post_id"] = item.PostId;
			if (callback != null)
			{
				callback(new Result(response));
			}
		}

		/// <summary>Sends an app request: to the given ids, or when none are given, to every friend of the stand-in
		/// user (as if the user picked them all in the dialog).</summary>
		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			AppRequestItem item = new AppRequestItem();
			item.Message = message;
			item.Data = data;
			item.Title = title;
			item.RequestId = (sNextId++).ToString();
			item.To = new List<string>();
			if (to != null)
			{
				item.To.AddRange(to);
			}
			else
			{
				foreach (StandInGraph.User friend in StandInGraph.Friends)
				{
					item.To.Add(friend.Id);
				}
			}
			AppRequests.Add(item);
			UnityEngine.Debug.Log("[Facebook] app request " + item.RequestId + " \"" + message + "\" to " + string.Join(",", item.To));

			Dictionary<string, object> response = new Dictionary<string, object>();
			response["request"] = item.RequestId;
			response["to"] = new List<object>(item.To);
			if (callback != null)
			{
				callback(new Result(response));
			}
		}

		public static class Mobile
		{
			/// <summary>The app invites, in the order they were sent.</summary>
			public static readonly List<AppInviteItem> AppInvites = new List<AppInviteItem>();

			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				AppInviteItem item = new AppInviteItem();
				item.AppLinkUrl = appLinkUrl;
				item.PreviewImageUrl = previewImageUrl;
				AppInvites.Add(item);
				UnityEngine.Debug.Log("[Facebook] app invite " + appLinkUrl + " " + previewImageUrl);

				Dictionary<string, object> response = new Dictionary<string, object>();
				response["didComplete"] = true;
				if (callback != null)
				{
					callback(new Result(response));
				}
			}
		}
	}

	/// <summary>The token of the logged-in user; null while nobody is logged in.</summary>
	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class Utilities
	{
		/// <summary>Gets the value of the key when the dictionary holds it with the type asked for.</summary>
		public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary.TryGetValue(key, out found) && found is T)
			{
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}
	}
}
