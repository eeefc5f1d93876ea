/*
 * Settings dialog with sound and music toggles persisted through SaveUtils, a version and client
 * ID readout, profile picture cycling, and Facebook login and logout. mFBButtons holds mutually
 * exclusive button groups selected by index: 2 when there is no server login or no connection, 1
 * when logged into Facebook, and 0 otherwise. Login and logout callbacks refresh the name, picture
 * and buttons, then force the menu panel dialog closed. SetPic also pushes the chosen picture to
 * the current map manager's player marker when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

public class MP_SettingsController : DialogController
{
	public enum FacebookStatus
	{
		CantConnect,
		ConnectPrompt,
		LogoutPrompt
	};

	public Dictionary<FacebookStatus, GameObject> FacebookStatuses;
	public GameObject FacebookStatusArea;
	public Image ProfilePicture;

	public GameObject SoundsImage, MusicImage, SoundsInactiveImage, MusicInactiveImage;
	public GameObject[] mFBButtons;
	public GameObject mCollectGemsImage;
	public GameObject mGemsLineImage;

	public Text Version, ClientID, AvatarName;

	/// <summary>
	/// Recomputed from SaveUtils on every read, as are the two properties below.
	/// ShowingFacebookImage is refreshed by name through UIBindings after a login.
	/// </summary>
	public bool RewardCollected { get { return SaveUtils.CollectedFBReward(false); } }
	public bool RewardNotCollected { get { return !RewardCollected; } }
	public bool ShowingFacebookImage { get { return !FacebookManager.Instance.IsLoggedIn; } }

	private bool mSoundOn = false;
	/// <summary>
	/// Every assignment swaps the active and inactive images and immediately writes the inverted
	/// flag to SaveUtils as the muted setting.
	/// </summary>
	public bool SoundOn
	{
		get { return mSoundOn; }
		set
		{
			mSoundOn = value;
			SoundsImage.SetActive(mSoundOn);
			SoundsInactiveImage.SetActive(!mSoundOn);
			SaveUtils.SetSoundMuted(!mSoundOn);
		}
	}

	private bool mMusicOn = false;
	public bool MusicOn
	{
		get { return mMusicOn; }
		set
		{
			mMusicOn = value;
			MusicImage.SetActive(mMusicOn);
			MusicInactiveImage.SetActive(!mMusicOn);
			SaveUtils.SetMusicMuted(!mMusicOn);
		}
	}

	public override bool Initialize(string name)
	{
		// Runs through the setters, so the saved values are also written back. These setters use
		// the image fields, which must be assigned before Initialize.
		MusicOn = !SaveUtils.GetMusicMuted();
		SoundOn = !SaveUtils.GetSoundMuted();

		Version.text = "VERSION " + GameUtils.VersionString();
		// RefreshDeviceID ends in FBRefreshButtons, which also calls SetPic, so the picture is set
		// twice during Initialize.
		RefreshDeviceID();

		SetPic();

		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	#region FB methods

	public void FBLoginAndGetProfilePic()
	{
		Logger.Log("Getting FB profile -- will need to login if not connected");
		FacebookManager.Instance.Login(LoginSuccess, LoginFail);
	}

	void LoginSuccess()
	{
		AvatarName.text = FacebookManager.Instance.FBProfileName;
		SetPic();
		FBRefreshButtons();
		UIBindings.Instance.Refresh("ShowingFacebookImage");
		DialogManager.Instance.GetDialog<MenuPanelController>("MenuPanelDialog").ForceClose();
	}

	void LoginFail()
	{
		Logger.Log("In Server Fail", LogTag.Server);
		FBRefreshButtons();
	}

	public void FBRefreshButtons()
	{
		// Reset first so that a disconnected or logged-out state never keeps showing an earlier
		// Facebook name.
		AvatarName.text = "Profile";
		SetPic();

		if (ServerManager.Instance.IsLoggedIn == false || NetworkTest.ConnectionTest() == false)
		{
			SetFBButtons(2);
			return;
		}

		if (FacebookManager.Instance.IsLoggedIn)
		{
			AvatarName.text = FacebookManager.Instance.FBProfileName;
			SetFBButtons(1);
			return;
		}
		else
		{
			SetFBButtons(0);
			// The gem images are updated only in the logged-out but connected state.
			SetGemLine();
		}
	}

	public void FBLogOut()
	{
		Logger.Log("Log out of FB");
		FacebookManager.Instance.Logout(OnLogout);
	}

	public void OnLogout()
	{
		NextPic();
		AvatarName.text = "PLAYER NAME";
		ClientID.text = "CLIENT ID: " + GameUtils.AccountString();
		SetFBButtons(0);
		SetGemLine();
		DialogManager.Instance.GetDialog<MenuPanelController>("MenuPanelDialog").ForceClose();
	}

	/// <summary>
	/// On failure it only logs, leaving the name, client ID and picture unchanged.
	/// </summary>
	void ConfirmFBProfile(bool i_result)
	{
		if (i_result)
		{
			Logger.Log("Profile first name: " + FacebookManager.Instance.FBProfileName);
			AvatarName.text = FacebookManager.Instance.FBProfileName;
			ClientID.text = "CLIENT ID: " + GameUtils.AccountString();
			SetPic();
		}
		else
		{
			Logger.Log("Something went wrong with getting FB profile");
		}
	}

	public void RateApp()
	{
		Application.OpenURL(Game.Instance.Tuning.URL.AndroidRateURL);
	}
	#endregion

	public void ShowHelp()
	{
		InstructionController inst = (InstructionController)DialogManager.Instance.Show("InstructionDialog");
		inst.SetData();
	}

	public void ShowStore()
	{
		ShopController shop = (ShopController)DialogManager.Instance.Show("ShopDialog");
		shop.SetData(null, null, null, SpendPath.PlainGemStore);
	}

	public void ToggleMusic()
	{
		MusicOn = !MusicOn;
	}

	public void ToggleSound()
	{
		SoundOn = !SoundOn;
	}

	public void HandleViewPolicy()
	{
		Application.OpenURL(Game.Instance.Tuning.URL.PrivacyPolicyURL);
	}

	public void HandleAccountInfo()
	{
		DialogManager.Instance.Show("AccountFieldDialog");
	}

	public void RefreshDeviceID()
	{
		ClientID.text = "CLIENT ID: " + GameUtils.AccountString();
		FBRefreshButtons();
	}

	/// <summary>
	/// Activates only the entry at index which and hides the rest; an out-of-range index hides them
	/// all.
	/// </summary>
	private void SetFBButtons(int which)
	{
		for(int i = 0; i < mFBButtons.Length; i++)
		{
			if (i == which)
			{
				mFBButtons[i].SetActive(true);
			}
			else
			{
				mFBButtons[i].SetActive(false);
			}
		}
	}

	private void SetGemLine()
	{
		// The two images are always in opposite states, driven by HasCollectedGems.
		mCollectGemsImage.SetActive(!FacebookManager.Instance.HasCollectedGems);
		mGemsLineImage.SetActive(FacebookManager.Instance.HasCollectedGems);
	}

	/// <summary>
	/// NextPic and PrevPic step the stored picture selection forward or back through SaveUtils,
	/// then redisplay it.
	/// </summary>
	public void NextPic()
	{
		SaveUtils.SetPictureToNext(true);
		SetPic();
	}

	public void PrevPic()
	{
		SaveUtils.SetPictureToNext(false);
		SetPic();
	}

	private void SetPic()
	{
		Texture2D profileImage = SaveUtils.GetCurrentPictureTexture(true);
		Rect spriteRect = new Rect(0, 0, profileImage.width, profileImage.height);
		// A new sprite is built over the whole texture with a centred pivot each time this runs.
		Sprite newSong = Sprite.Create(profileImage, spriteRect, new Vector2(0.5f, 0.5f));
		ProfilePicture.sprite = newSong;

		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.UpdatePlayerMarkerPicture();
		}
	}
}
