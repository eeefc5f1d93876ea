using UnityEngine;

namespace Stores
{
	/// <summary>
	/// The map marker at the start of a slice whose theme is chosen (and of the first slice): it shows the theme's
	/// icon and name. Right after the theme selection it reveals them with the map in its Intro state; selecting it
	/// then ends the intro, otherwise it slides the map on to the slice's first level.
	/// </summary>
	public class IntroMarker : BaseMapMarker
	{
		public SpriteRenderer Icon;
		public SpriteRenderer Ring;
		public TextMesh Title;

		private bool mRevealing;
		private TweenSequence mShowcaseSequence;

		public override void Initialize(ProgressPoint data, int areaOrder, float percent)
		{
			MarkerType = MapMarkerType.Intro;
			mTheme = data.Theme;

			base.Initialize(data, areaOrder, percent);

			ShowTheme();

			mVisible = true;
			Hide();
		}

		public override void SetDrawOrders()
		{
			Ring.sortingOrder = mDrawOrder;
			Icon.sortingOrder = mDrawOrder + 1;
		}

		private void ShowTheme()
		{
			Icon.sprite = GameUtils.GetIconSpriteFromTheme(mTheme);
			Icon.color = ColorUtils.GetThemeIconColor(mTheme);
			Ring.color = ColorUtils.GetThemeBadgeBorderColor(mTheme);
			Title.text = GameUtils.GetNaturalThemeName(mTheme).ToUpper();
		}

		/// <summary>
		/// Makes this the marker the map is focused on, showcased.
		/// </summary>
		public void SetFocusSelected()
		{
			Showcasing = true;
			ShowShowcase(0.0f);
		}

		/// <summary>
		/// Reveals the theme just chosen for the slice: the icon pops in; the map waits in its Intro state until the
		/// player selects the marker.
		/// </summary>
		public void FinishThemeSelectReveal()
		{
			mRevealing = true;
			mTheme = mData.Theme;
			ShowTheme();

			Icon.gameObject.transform.localScale = Vector3.zero;
			TweenSequence sequence = Tween.CreateSequence("IntroReveal", Icon.gameObject, null, 0.25f);
			sequence.AddClip(Tween.ScaleTo(Vector3.one, 0.5f, EaseType.EaseOutBack));
			sequence.Play();
		}

		public override void HideShowcase(float delay)
		{
			KillShowcase();
			Showcasing = false;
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

		public override void FocusSelect()
		{
			MapManager map = Game.Instance.CurrentMapManager;

			if( mRevealing )
			{
				// End of the slice intro: the map and its HUD come back.
				mRevealing = false;
				HideShowcase(0.0f);
				map.Rest();
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
			}

			map.GoToNextMarker(this);
		}
	}
}
