// Stand-in for the Facebook Graph API behind FB.API and for the Facebook account that logs in: a small in-memory
// table of users. The stand-in user comes from the settings FACEBOOK_STANDIN_USER_ID (default "10001"),
// FACEBOOK_STANDIN_USER_NAME (the first name, default "Player") and FACEBOOK_STANDIN_PICTURE_URL (default none);
// friends come from FACEBOOK_STANDIN_FRIENDS ("id,first name,picture url" each, separated by ';') and AddFriend. The
// access tokens it issues are signed, so that a game server in another process can confirm whose they are (as a
// server asks Facebook to debug a token). It answers reads of a user node ("/{id}?fields=..." with the fields id,
// first_name, picture and friends, and their modifiers .limit(n), .fields(...), .type(...)) and of a user's picture
// ("/{id}/picture?..."), as the Graph API does.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Facebook.Unity
{
	public static class StandInGraph
	{
		public class User
		{
			public string Id;
			public string FirstName;
			public string PictureUrl;
		}

		/// <summary>The friends of the stand-in user (who also use the app).</summary>
		public static readonly List<User> Friends = new List<User>();

		private static readonly byte[] sSecret = Encoding.UTF8.GetBytes("stand-in app secret");
		private static int sNextToken = 1;

		static StandInGraph()
		{
			foreach (string entry in Setting("FACEBOOK_STANDIN_FRIENDS", string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = entry.Split(new char[] { ',' }, 3);
				AddFriend(fields[0].Trim(), fields.Length > 1 ? fields[1].Trim() : string.Empty, fields.Length > 2 ? fields[2].Trim() : string.Empty);
			}
		}

		/// <summary>A new access token of the user: "standin-{id}-{n}-{random}.{signature}".</summary>
		internal static string IssueToken(string userId)
		{
			string body = "standin-" + userId + "-" + sNextToken++ + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			return body + "." + Sign(body);
		}

		/// <summary>The id of the user whose token it is, when the stand-in issued it; else null.</summary>
		public static string ConfirmToken(string token)
		{
			int dot = token == null ? -1 : token.LastIndexOf('.');
			if (dot < 0 || !token.StartsWith("standin-") || Sign(token.Substring(0, dot)) != token.Substring(dot + 1))
			{
				return null;
			}
			string body = token.Substring("standin-".Length, dot - "standin-".Length);
			string[] parts = body.Split('-');
			return string.Join("-", parts, 0, parts.Length - 2);
		}

		private static string Sign(string body)
		{
			using (HMACSHA256 hmac = new HMACSHA256(sSecret))
			{
				return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(body))).Substring(0, 16).ToLowerInvariant();
			}
		}

		/// <summary>The stand-in user, read from the settings.</summary>
		public static User Me
		{
			get
			{
				User me = new User();
				me.Id = Setting("FACEBOOK_STANDIN_USER_ID", "10001");
				me.FirstName = Setting("FACEBOOK_STANDIN_USER_NAME", "Player");
				me.PictureUrl = Setting("FACEBOOK_STANDIN_PICTURE_URL", string.Empty);
				return me;
			}
		}

		/// <summary>Makes a friend of the stand-in user.</summary>
		public static void AddFriend(string id, string firstName, string pictureUrl)
		{
			User friend = new User();
			friend.Id = id;
			friend.FirstName = firstName;
			friend.PictureUrl = pictureUrl;
			Friends.Add(friend);
		}

		private static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		/// <summary>Answers a GET of the Graph API.</summary>
		internal static Result Get(string query)
		{
			if (AccessToken.CurrentAccessToken == null)
			{
				return new Result("An active access token must be used to query information about the current user.");
			}

			string path = query;
			Dictionary<string, string> arguments = new Dictionary<string, string>();
			int q = query.IndexOf('?');
			if (q >= 0)
			{
				path = query.Substring(0, q);
				foreach (string pair in query.Substring(q + 1).Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					arguments[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}

			string[] segments = path.Trim('/').Split('/');
			User user = Find(segments[0]);
			if (user == null)
			{
				return new Result("Unsupported get request. Object with ID '" + segments[0] + "' does not exist.");
			}
			if (segments.Length > 1)
			{
				if (segments.Length == 2 && segments[1] == "picture")
				{
					Dictionary<string, object> picture = new Dictionary<string, object>();
					picture["data"] = PictureData(user);
					return new Result(picture);
				}
				return new Result("Unknown path components: /" + string.Join("/", segments, 1, segments.Length - 1));
			}

			string fields;
			if (!arguments.TryGetValue("fields", out fields))
			{
				fields = "id";
			}
			string error = null;
			Dictionary<string, object> node = Node(user, fields, ref error);
			return error != null ? new Result(error) : new Result(node);
		}

		private static User Find(string id)
		{
			User me = Me;
			if (id == "me" || id == me.Id)
			{
				return me;
			}
			foreach (User friend in Friends)
			{
				if (friend.Id == id)
				{
					return friend;
				}
			}
			return null;
		}

		private static Dictionary<string, object> PictureData(User user)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["url"] = user.PictureUrl;
			return data;
		}

		/// <summary>The user's node with the fields asked for; sets error on a field that users don't have.</summary>
		private static Dictionary<string, object> Node(User user, string fields, ref string error)
		{
			Dictionary<string, object> node = new Dictionary<string, object>();
			node["id"] = user.Id;
			foreach (string field in Split(fields, ','))
			{
				List<string> chain = Split(field, '.');
				string name = chain[0];
				if (name == "id")
				{
					continue;
				}
				if (name == "first_name")
				{
					node["first_name"] = user.FirstName;
				}
				else if (name == "picture")
				{
					Dictionary<string, object> picture = new Dictionary<string, object>();
					picture["data"] = PictureData(user);
					node["picture"] = picture;
				}
				else if (name == "friends")
				{
					List<User> friends = user.Id == Me.Id ? Friends : new List<User>();
					string limit = Modifier(chain, "limit");
					int count = limit == null ? friends.Count : Math.Min(friends.Count, int.Parse(limit));
					string friendFields = Modifier(chain, "fields") ?? "id";
					List<object> data = new List<object>();
					for (int i = 0; i < count; i++)
					{
						data.Add(Node(friends[i], friendFields, ref error));
					}
					Dictionary<string, object> summary = new Dictionary<string, object>();
					summary["total_count"] = friends.Count;
					Dictionary<string, object> edge = new Dictionary<string, object>();
					edge["data"] = data;
					edge["summary"] = summary;
					node["friends"] = edge;
				}
				else
				{
					error = "(#100) Tried accessing nonexisting field (" + name + ") on node type (User)";
				}
			}
			return node;
		}

		/// <summary>The argument of a field's modifier, e.g. "1000" of "limit(1000)"; null when it has none.</summary>
		private static string Modifier(List<string> chain, string name)
		{
			for (int i = 1; i < chain.Count; i++)
			{
				if (chain[i].StartsWith(name + "(") && chain[i].EndsWith(")"))
				{
					return chain[i].Substring(name.Length + 1, chain[i].Length - name.Length - 2);
				}
			}
			return null;
		}

		/// <summary>Splits at the separator where it stands outside of parentheses.</summary>
		private static List<string> Split(string text, char separator)
		{
			List<string> parts = new List<string>();
			int depth = 0;
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '(')
				{
					depth++;
				}
				else if (text[i] == ')')
				{
					depth--;
				}
				else if (text[i] == separator && depth == 0)
				{
					parts.Add(text.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start).Trim());
			return parts;
		}
	}
}
