/*
 * Drives one lock icon on the solve button: objective sprite, count text, spine lock animation and
 * a break effect tinted by the objective's colour. SetData picks the colour, loads crack, star and
 * flash materials by name into fixed child slots of BreakEffect, and records three particle
 * systems that SetParticles later scales. LockAnimStart shows the lock, and AbsorbParticles swells
 * the icon as collected particles arrive. Complete, or CompleteInstant under autoplay, zeroes the
 * count and reports the lock to the level's goals. ShowTip toggles a tooltip that HideTip
 * dismisses on the next touch.
 */
using System.Collections.Generic;
using UnityEngine;

public class SolveButtonLockController : MonoBehaviour {

    public SkeletonAnimation Anim;
    public MeshRenderer SpineMesh;
    public SpriteRenderer ObjectiveSprite;
    public TextMesh Count;
    public MeshRenderer CountMesh;
    public GameObject TipText;

	public List<ParticleSystem> mParts;
    public GameObject BreakEffect;

    private TweenSequence mTileSwell;

    private Vector3 mInitialTileScale;
    private Vector3 mMaxTileScale;
    private bool mFraction;
    private ObjectiveType mObjectiveType;
	private int mTotal;
	private TweenSequence mSeq;

    private List<ObjectiveCollectionHandler> mIncomingParticles = new List<ObjectiveCollectionHandler>();

    /// <summary>
    /// The spine, icon and count are layered 651, 652 and 653, and the offset lifts all three
    /// together.
    /// </summary>
    public void SetSortingOrderOffset(int offset)
    {
        SpineMesh.sortingOrder = 651 +offset;
        ObjectiveSprite.sortingOrder = 652 + offset;
        CountMesh.sortingOrder = 653 + offset;
    }

    /// <summary>
    /// Unlisted types fall back to Blue. The colour is uppercased for the crack and flash paths but
    /// used as-is for the star path; for example, Red loads "Materials/LockBreak_Cracks_RED" and
    /// "VFX/Materials/MultiRedStarMaterial".
    /// </summary>
    public void SetData(Objective objective, float delay)
    {
        string color = string.Empty;
        switch (objective.Type)
        {
            case ObjectiveType.CollectBlue:
                color = "Blue";
                break;
            case ObjectiveType.CollectRed:
                color = "Red";
                break;
            case ObjectiveType.CollectGreen:
                color = "Green";
                break;
            case ObjectiveType.CollectPurple:
                color = "Purple";
                break;
            case ObjectiveType.CollectYellow:
                color = "Yellow";
                break;
            case ObjectiveType.CollectPink:
                color = "Pink";
                break;
            case ObjectiveType.BreakVines:
                color = "Green";
                break;
            case ObjectiveType.ClearRocks:
                color = "Green";
                break;
            case ObjectiveType.ClearThorns:
                color = "Red";
                break;
            case ObjectiveType.EarnStars:
                color = "Yellow";
                break;
            case ObjectiveType.OpenEggs:
                color = "Blue";
                break;
            case ObjectiveType.Moves:
                color = "Blue";
                break;
            case ObjectiveType.GrowFlowers:
                color = "Red";
                break;
            case ObjectiveType.DropSeeds:
                color = "Blue";
                break;
            case ObjectiveType.StrongDropLetter:
                color = "Yellow";
                break;
            case ObjectiveType.DropLetter:
                color = "Yellow";
                break;
            case ObjectiveType.Frozen:
                color = "Blue";
                break;
            case ObjectiveType.Snowball:
                color = "Blue";
                break;
            case ObjectiveType.Clay:
                color = "Red";
                break;
            case ObjectiveType.Cactus:
                color = "Green";
                break;
            case ObjectiveType.FireFly:
                color = "Green";
                break;
            default:
                color = "Blue";
                break;
        }

        mFraction = !objective.ClearAll;
        ObjectiveSprite.sprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForObjectiveType(objective.Type));

        mObjectiveType = objective.Type;

        // Expects BreakEffect's first child to hold crack meshes at children 0–11 and the particle
        // root at child 13; fewer children make GetChild throw.
        GameObject lockContainer = BreakEffect.transform.GetChild(0).gameObject;

        Material[] crackMaterials = new Material[]{Resources.Load<Material>("Materials/LockBreak_Cracks_" + color.ToUpper())};
        for (int i = 0; i < 12; i++)
        {
            lockContainer.transform.GetChild(i).GetComponent<MeshRenderer>().materials = crackMaterials;
        }
        // mParts is rebuilt here, so SetParticles must run after SetData.
        mParts = new List<ParticleSystem>();
        GameObject parts = lockContainer.transform.GetChild(13).gameObject;

        Material starMaterial = Resources.Load<Material>("VFX/Materials/Multi" + color + "StarMaterial");
        Material flareMaterial = Resources.Load<Material>("Materials/LockBreak_Flash_" + color.ToUpper());

        parts.GetComponent<ParticleSystemRenderer>().material = starMaterial;
        parts.transform.GetChild(0).gameObject.GetComponent<ParticleSystemRenderer>().material = starMaterial;
        parts.transform.GetChild(1).gameObject.GetComponent<ParticleSystemRenderer>().material = flareMaterial;

        mParts.Add(parts.GetComponent<ParticleSystem>());
        mParts.Add(parts.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>());
        mParts.Add(parts.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>());

		// The swell runs between 0.95 and 1.425, the scale the reveal gives the icon.
		mInitialTileScale = Vector3.one * 0.95f;
		mMaxTileScale = mInitialTileScale * 1.5f;

		mTotal = objective.Target;
		// The count starts at the full target.
		SetCount(objective.Target);
    }

	/// <summary>
	/// Multiplies size and speed by a fifth of the given scale; for example, scale 1 shrinks
	/// particles to 0.2. Repeated calls compound.
	/// </summary>
	public void SetParticles(float scale)
	{
		scale = scale*0.2f;
		for(int i=0;i<mParts.Count;i++)
		{
			mParts[i].startSize *= scale;
			mParts[i].startSpeed *= scale;
		}
	}

 /// <summary>
 /// After the delay, the spine plays "lock". After a further 0.5 s, the count fades in over 0.6 s
 /// and the icon pops to 0.95 over 0.4 s.
 /// </summary>
 public void LockAnimStart(float delay)
	{
		Wait.For(delay, () =>
		{
			Anim.gameObject.SetActive(true);
			Anim.AnimationName = "lock";
			
			TweenComp objCountReveal = Tween.CreateComp("ObjectiveLoading");
			objCountReveal.AddSequence(gameObject, null, 0.5f).AddClip(Tween.OnUpdate(FadeInText, 0.6f));
			objCountReveal.AddSequence(ObjectiveSprite.gameObject, null, 0.5f).AddClip(Tween.ScaleTo(Vector3.one * 0.95f, 0.4f, EaseType.EaseOutBack));
			
			objCountReveal.Play();
            AudioManager.Instance.PlayCue("Audio/Cues/SolveLockLocked", 0, true);
		});
	}

	/// <summary>
	/// Under autoplay, all effects are skipped. Goals.LockComplete is attached as the callback of
	/// the icon's 0.7 s shrink sequence. After 0.5 s, the spine switches to "unlock" and the icon
	/// is deactivated.
	/// </summary>
	public void Complete()
	{
        if (Game.Instance.AutoPlayEngaged)
        {
            CompleteInstant();
            return;
        }

        SetCount(0);

        BreakEffect.SetActive(true);

        AudioManager.Instance.PlayCue("Audio/Cues/SolveLockUnlocked", 0, true);

        TweenComp objCompleteReveal = Tween.CreateComp("ObjectiveComplete");
		objCompleteReveal.AddSequence(ObjectiveSprite.gameObject, () => {
            Game.Instance.CurrentLevel.Goals.LockComplete(mObjectiveType);
            }).AddClip(Tween.ScaleTo(Vector3.zero, 0.7f, EaseType.EaseInBack));
        TweenSequence fade = objCompleteReveal.AddSequence(gameObject, null, 0f);
		fade.AddClip(Tween.OnUpdate(FadeOutText, 0.5f));

		objCompleteReveal.Play();
        Wait.For(0.5f, () =>
        {
            Anim.AnimationName = "unlock";
            ObjectiveSprite.gameObject.SetActive(false);
        });

    }

    /// <summary>
    /// Reaches the same end state as Complete without any effects, reporting the goal immediately.
    /// </summary>
    public void CompleteInstant()
    {
        SetCount(0);
        ObjectiveSprite.gameObject.SetActive(false);
        Game.Instance.CurrentLevel.Goals.LockComplete(mObjectiveType);
    }

	public void FadeInText(float f)
	{
		Color col = Count.color;
		Color newCol = new Color(col.r, col.g, col.b, f);
		Count.color = newCol;
	}

	public void FadeOutText(float f)
	{
		Color col = Count.color;
		Color newCol = new Color(col.r, col.g, col.b, 1 - f);
		Count.color = newCol;
	}

    /// <summary>
    /// Shows only the number, never a fraction of the total.
    /// </summary>
    public void SetCount(int i)
    {
        Count.text = i.ToString();
    }

    /// <summary>
    /// currentSizeFactor places the icon's current scale between initial (0 → 0.08 s growth) and
    /// maximum (1 → 0), so a partly swollen icon grows for less time. At scale 0 the factor is -2,
    /// giving 0.24 s. Killing the previous swell restarts from the current scale, so rapid arrivals
    /// never queue.
    /// </summary>
    public void AbsorbParticles(ObjectiveType type)
    {
        if (mObjectiveType != type)
        {
            return;
        }

        GameObject icon = ObjectiveSprite.gameObject;

        float currentSizeFactor = (icon.transform.localScale.magnitude - mInitialTileScale.magnitude) / (mMaxTileScale.magnitude - mInitialTileScale.magnitude);

        if (mTileSwell != null)
        {
            mTileSwell.ForceKill();
        }

        mTileSwell = Tween.CreateComp("test").AddSequence(icon, null, 0f);
        mTileSwell.AddClip(Tween.ScaleTo(mMaxTileScale, 0.08f * (1f - currentSizeFactor)));
        mTileSwell.AddClip(Tween.ScaleTo(mInitialTileScale, 0.1f));
        mTileSwell.Play();
    }

    public void RegisterParticles(ObjectiveCollectionHandler sparks)
    {
        mIncomingParticles.Add(sparks);
    }

	/// <summary>
	/// When the tip is already visible, this hides it instantly and drops the touch listener.
	/// Otherwise the tip pops in from zero over 0.3 s, takes its text from the tooltip lookup by
	/// the objective type's name, and waits for the next touch.
	/// </summary>
	public void ShowTip()
	{
		if (TipText.activeSelf)
		{
			TipText.SetActive(false);

			Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);
		}
		else
		{
			TipText.SetActive(true);

			if (mSeq != null)
			{
				mSeq.ForceKill();
			}

			TipText.transform.localScale = Vector3.zero;
			mSeq = Tween.CreateSequence("ToolTipOut", TipText, null, 0f);
			mSeq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack));
			mSeq.Play();

			TipText.GetComponentInChildren<TextMesh>().text = Game.Instance.GetToolTipText(mObjectiveType.ToString());

			Signal.AddListener<Vector2>(SigType.TouchDown, HideTip, true);

		}

	}

	/// <summary>
	/// The listener is removed first so it fires once. The tip then shrinks over 0.3 s and is
	/// deactivated when the sequence ends.
	/// </summary>
	public void HideTip(Vector2 toSatisfy)
	{
		Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);

		if (mSeq != null)
		{
			mSeq.ForceKill();
		}
		mSeq = Tween.CreateSequence("ToolTipOut", TipText, () => TipText.SetActive(false), 0f);
		mSeq.AddClip(Tween.ScaleTo(Vector3.zero, 0.3f, EaseType.EaseInBack));
		mSeq.Play();
	}
}
