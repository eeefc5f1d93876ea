using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LBD_PlayerController : DialogController {

	/// <summary>
	/// The player object; just the player's data
	/// </summary>
	public GameObject PlayerObject;
	/// <summary>
	/// The player's friend object; includes a profile picture and name
	/// </summary>
	public GameObject FriendObject;
	/// <summary>
	/// The object that's used if the spot in the leaderboards is empty
	/// </summary>
	public GameObject NoFriendObject;

	public Image PlayerImage;
	public Image FriendImage;

	public Text PlayerName;
	public Text PlayerScore;

	/// <summary>
	/// The player's score
	/// </summary>
	[HideInInspector]
	public int Score;

	public override bool Initialize(string name) {
		base.Initialize(name);
		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter() {
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		Exited();
	}

	/// <summary>
	/// Sets the data if from a friend
	/// </summary>
	/// <returns><c>true</c>, if data found a friend, <c>false</c> otherwise.</returns>
	/// <param name="leader">Leader.</param>
	public bool SetData(Leaderboard.Leader leader) {

		// A friend is shown only when found with a large picture. Otherwise the slot shows as
		// empty, returns false and leaves Score unchanged.
		FacebookManager.FacebookFriend friend = FacebookManager.Instance.GetFriendWithFBID(leader.FBID);

		// An extra sanity check here to avoid showing a blank profile picture.
		if (friend != null && friend.GetTexture(FacebookManager.PictureSize.large) != null) {
			PlayerObject.SetActive(false);
			FriendObject.SetActive(true);
			NoFriendObject.SetActive(false);

			var texture = friend.GetTexture(FacebookManager.PictureSize.large);
			// The sprite covers the whole texture, with its pivot at the centre.
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			FriendImage.sprite = sprite;
			PlayerName.text = friend.Name;
			PlayerScore.text = leader.Score.ToString("N0");
			Score = leader.Score;
			return true;
		} else {
			PlayerObject.SetActive(false);
			FriendObject.SetActive(false);
			NoFriendObject.SetActive(true);
			return false;
		}
	}

	/// <summary>
	/// Sets the data if it's from score/the player
	/// </summary>
	/// <param name="myScore">My score</param>
	public void SetData(int myScore) {
		PlayerObject.SetActive(true);
		FriendObject.SetActive(false);
		NoFriendObject.SetActive(false);

		Score = myScore;
		var picture = SaveUtils.GetCurrentPictureTexture(true);
		Rect rect = new Rect(0, 0, picture.width, picture.height);
		Sprite sprite = Sprite.Create(picture, rect, new Vector2(0.5f, 0.5f));
		PlayerImage.sprite = sprite;
		if (FacebookManager.Instance.IsLoggedIn) {
			PlayerName.text = FacebookManager.Instance.FBProfileName;
		} else {
			// Without a Facebook login the player's own row reads "YOU".
			PlayerName.text = "YOU";
		}
		PlayerScore.text = myScore.ToString("N0");
	}
	
	/// <summary>
	/// Sets the data to empty
	/// </summary>
	public void SetEmpty() {
		PlayerObject.SetActive(false);
		FriendObject.SetActive(false);
		NoFriendObject.SetActive(true);

		Score = 0;
		// In the empty slot, the score and name fields together read "Invite" and "Friend".
		PlayerScore.text = "Friend";
		PlayerName.text = "Invite";
	}
	
	/// <summary>
	/// Invites a friend through Facebook
	/// </summary>
	public void InviteFriend() {
		// System.Uri throws on a malformed string, and that happens before the login check.
		System.Uri url = new System.Uri(Game.Instance.Tuning.URL.InviteFriendsURL);
		System.Uri imageURL = new System.Uri(Game.Instance.Tuning.URL.InviteFriendsImageURL);
		// When not logged in, this does nothing.
		if (FacebookManager.Instance.IsLoggedIn) {
			FB.Mobile.AppInvite(url, imageURL, null);
		}
	}
}
