// Stand-in for the NativeShare plug-in (global NativeShare): the device's share sheet, and sharing straight to a
// named social app. Each share the game makes is kept in NativeShare.Shares, in order; it succeeds at once. From the
// share sheet no app is named (the stand-in has no apps to pick), from a direct share the app asked for. Each share is
// also logged (Debug.Log).
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	public delegate void ShareCallback(bool success, string socialActivity);

	/// <summary>A share that the game made; SocialPlatform is null for the share sheet.</summary>
	public class SharedItem
	{
		public string Text;
		public string Url;
		public string Subject;
		public string Image;
		public string SocialPlatform;
	}

	/// <summary>The shares, in the order they were made.</summary>
	public static readonly List<SharedItem> Shares = new List<SharedItem>();

	private static NativeShare sInstance;

	public static NativeShare Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new NativeShare();
			}
			return sInstance;
		}
	}

	/// <summary>Shares through the share sheet.</summary>
	public void Share(string text, string url, string subject, string image, ShareCallback callback)
	{
		SharedItem item = new SharedItem();
		item.Text = text;
		item.Url = url;
		item.Subject = subject;
		item.Image = image;
		Shares.Add(item);
		Debug.Log("[NativeShare] shared " + url + ": " + text);
		if (callback != null)
		{
			callback(true, null);
		}
	}

	/// <summary>Shares straight to the named social app.</summary>
	public void ShareDirect(string url, string socialPlatform, string text, ShareCallback callback)
	{
		SharedItem item = new SharedItem();
		item.Text = text;
		item.Url = url;
		item.SocialPlatform = socialPlatform;
		Shares.Add(item);
		Debug.Log("[NativeShare] shared to " + socialPlatform + " " + url + ": " + text);
		if (callback != null)
		{
			callback(true, socialPlatform);
		}
	}
}
