/*
 * A top-of-screen pill showing the lives and gems counts. Reading GemsCount also widens the panel
 * to fit the number of digits. CollectGemUI counts gem hits and, every sixth call, swells the gem
 * icon to 1.5 times its size and shrinks it back. Content starts 200 pixels up and slides down on
 * Enter.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryPillController : DialogController {
	
	public GameObject Content;
	public GameObject InventoryPanel;

	/// <summary>
	/// Static, so every instance shares this count; Exit resets it to 0.
	/// </summary>
	public static int ModalCount = 0; // handy if you want to keep track of the number of modals over this dialog

	private int mGems;

	public GameObject GemImage;
	private bool mTileHit;
	private int mParticleHitCount;
	TweenSequence mGemSwell;
	Vector3 mMaxGemScale;
	Vector3 mInitialGemScale;

	public string LivesCount {
		get {
			return Inventory.Instance.CountOf(RCRID.Life).ToString();
		}
	}

	public string GemsCount {
		get {
			mGems = Inventory.Instance.CountOf(RCRID.Gem);
			// Any refresh of the gem count binding also resizes the frame.
			SetFrameSize();
			return mGems.ToString();
		}
	}

	public override bool Initialize(string name){
		base.Initialize(name);
		MoveBy(Content, new Vector3(0, +200, 0));
		mInitialGemScale = GemImage.transform.localScale;
		mMaxGemScale = mInitialGemScale * 1.5f;
		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	public void CollectGemUI() {
		GameObject gem = GemImage.gameObject;

		// This is how far the icon currently sits between its initial and maximum scale, from 0 to
		// 1. It shortens the next swell when the icon is already partly grown.
		float percOfFlare = (gem.transform.localScale.magnitude - mInitialGemScale.magnitude) / (mMaxGemScale.magnitude - mInitialGemScale.magnitude);

		mTileHit = true;
		// Calls one to five only count. The sixth call plays the swell and resets the count, so
		// one swell plays per six calls.
		if (mParticleHitCount < 5) {
			mParticleHitCount++;
		}
		else {
			if (mGemSwell != null) {
				// Killing the running swell keeps two tweens from driving the scale at once.
				mGemSwell.ForceKill();
			}
			mGemSwell = Tween.CreateComp("test")
				.AddSequence(gem);
			// At rest the grow takes 0.08 seconds; halfway grown it takes 0.04.
			mGemSwell.AddClip(Tween.ScaleTo(mMaxGemScale, 0.08f * (1 - percOfFlare), EaseType.Linear));
			mGemSwell.AddClip(Tween.ScaleTo(mInitialGemScale, 0.1f, EaseType.Linear));
			mGemSwell.Play();
			mParticleHitCount = 0;
		}
	}

	public override void Enter() {
		base.Enter();
		// Reverses the 200-pixel offset applied in Initialize.
		SlideDown(Content, 200.0f, 0.5f, Entered, 0.0f, EaseType.EaseOutQuad);
        UIBindings.Instance.Refresh("LivesCount");
	}
	
	public override void Exit(bool terminate) {
		base.Exit(terminate);
		
		ModalCount = 0;

		SlideUp(Content, 200.0f, 0.5f, Exited, 0.0f, EaseType.EaseOutQuart);
	}

	public void PurchaseGems() {

        ShopController dlg = (ShopController)DialogManager.Instance.Show("ShopDialog");
        dlg.SetData(null, null, null, SpendPath.PlainGemStore);

	}

	private void SetFrameSize() {
		var rt = InventoryPanel.GetComponent<RectTransform>();

		// each number character is worth 15 pixels
		int len = mGems.ToString().Length;
		
		// The width is 60 + 124 + 15 per digit: 250 gems have 3 digits, giving 229 pixels.
		rt.sizeDelta = new Vector3(60 + 124 + (len * 15), 60, 0); 
	}
}
