using UnityEngine;

namespace Stores
{
	/// <summary>
	/// The map marker of a level: its number, its stars once beaten, a lock while it cannot be played, the colour of
	/// its slice's theme and a friend's picture when a friend got this far. Selecting it opens the pre-game dialog.
	/// </summary>
	public class LevelMarker : BaseMapMarker
	{
		public SpriteRenderer Background;
		public SpriteRenderer Center;
		public TextMesh LevelNumber;
		public GameObject Lock;
		public GameObject Star1;
		public GameObject Star2;
		public GameObject Star3;
		public GameObject HardIcon;
		public GameObject SpeedIcon;
		public GameObject FriendArea;
		public SpriteRenderer FriendPicture;

		private LevelModeType mMode;
		private TweenSequence mShowcaseSequence;

		public LevelModeType Mode
		{
			get { return mMode; }
		}

		public override void Initialize(ProgressPoint data, int areaOrder, float percent)
		{
			MarkerType = MapMarkerType.Level;
			mMode = data.Mode;
			mComplete = data.Complete;
			mTheme = data.Theme;

			LevelNumber.text = Game.Instance.GetUltimateLevelOrder(data.Id).ToString();
			HardIcon.SetActive(mMode == LevelModeType.Difficult);
			SpeedIcon.SetActive(mMode == LevelModeType.Speed);
			FriendArea.SetActive(false);

			base.Initialize(data, areaOrder, percent);

			IsCurrent = ( data.Id == Game.Instance.Progress.CurrentActiveLevel );

			mVisible = true;
			Hide();
		}

		/// <summary>
		/// Shows the picture of a friend who has reached this level.
		/// </summary>
		public void SetFriendArea(Texture2D picture)
		{
			FriendPicture.sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
			FriendArea.SetActive(true);
		}

		public override void SetDrawOrders()
		{
			Background.sortingOrder = mDrawOrder;
			Center.sortingOrder = mDrawOrder + 1;
			FriendPicture.sortingOrder = mDrawOrder + 1;
		}

		/************ State Machine *************/

		public override void EnterLocked()
		{
			mLocked = true;
			Refresh(false);
		}

		public override void EnterLockedThemed()
		{
			mLocked = true;
			Refresh(true);
		}

		public override void EnterActive()
		{
			mLocked = false;
			Refresh(true);
		}

		public override void EnterCompleted()
		{
			mLocked = false;
			mComplete = true;
			Refresh(true);
		}

		/// <summary>
		/// Shows the lock, the stars and the theme colour for the marker's state.
		/// </summary>
		private void Refresh(bool themed)
		{
			int stars = ( mData != null && mComplete ) ? mData.Stars : 0;

			Lock.SetActive(mLocked);
			Star1.SetActive(!mLocked && stars > 0);
			Star2.SetActive(!mLocked && stars > 1);
			Star3.SetActive(!mLocked && stars > 2);

			Center.color = themed ? ColorUtils.GetThemeMarkerCenterColor(mTheme) : Color.gray;
		}

		public override void HideShowcase(float delay)
		{
			KillShowcase();
			mShowcaseSequence = Tween.CreateSequence("showcase", Container, EndShowcase, delay);
			mShowcaseSequence.AddClip(Tween.ScaleTo(Vector3.one, 0.35f, EaseType.EaseInBack));
			mShowcaseSequence.Play();
		}

		public override void ShowShowcase(float delay)
		{
			KillShowcase();
			mShowcaseSequence = Tween.CreateSequence("showcase", Container, EndShowcase, delay);
			mShowcaseSequence.AddClip(Tween.ScaleTo(Vector3.one * 1.2f, 0.35f, EaseType.EaseOutBack));
			mShowcaseSequence.Play();
		}

		private void EndShowcase()
		{
			mShowcaseSequence = null;
		}

		private void KillShowcase()
		{
			if( mShowcaseSequence != null )
			{
				mShowcaseSequence.ForceKill();
				mShowcaseSequence = null;
			}
		}

		/// <summary>
		/// Selecting the focused level opens the pre-game dialog for it (after the rate prompt when that is due).
		/// </summary>
		public override void FocusSelect()
		{
			if( mLocked )
			{
				Logger.Log("Cannot select Level Marker: " + mId + " - it is locked", 2, LogTag.Map);
				return;
			}

			if( Game.Instance.RateApp.CheckShowRatePrompt() )
			{
				Game.Instance.RateApp.ShowRateAppPrompt(ShowPreGameDialog);
			}
			else
			{
				ShowPreGameDialog();
			}
		}

		private void ShowPreGameDialog()
		{
			PreGameController controller = (PreGameController)DialogManager.Instance.Show("PreGameDialog");
			controller.SetData(mId);
		}
	}
}
