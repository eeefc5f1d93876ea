/*
 * Facebook login prompt. FBLogin requests three read permissions. AuthCallback then sends an
 * FBLogin signal tagged PlayWithFriendsPrompt, carrying true or false, and logs the user ID and
 * granted permissions.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookPromptController : DialogController
{
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		return true;
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
	}
	
	public void FBLogin()
	{
		var permissions = new List<string>(){"public_profile", "email", "user_friends"};

		FB.LogInWithReadPermissions(permissions, AuthCallback);
	}

	private void AuthCallback(ILoginResult result) 
	{
		// Success is judged by FB.IsLoggedIn, not by the result object. Every other outcome takes
		// the else branch and is logged as a cancel.
		if (FB.IsLoggedIn)
		{
			Signal.Send(SigType.FBLogin, true, "PlayWithFriendsPrompt");
			var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
			Logger.Log("FB User ID Token: " + aToken.UserId, 2, LogTag.Default);

			foreach(string perm in aToken.Permissions)
			{
				Logger.Log("Facebook permission: " + perm, 1, LogTag.Default);
			}
		}
		else
		{
			Signal.Send(SigType.FBLogin, false, "PlayWithFriendsPrompt");
            Logger.Log("User cancelled facebook login", 2, LogTag.Default);
		}
	}
}
