/*
 * One flying reward icon. Collect picks the sprite, places the image at the start point, and plays
 * two tweens on one TweenComp. The image moves out to a random offset whose quadrant depends on
 * the icon's index. Meanwhile Pivot, after a 0.5 s delay, moves toward the destination. When the
 * comp completes, Arrive hides the image and reports to the parent controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectRewardModuleController : DialogController
{
	public Image Reward;
	public GameObject Pivot;

	private RCRID RewardId;

	private Vector2 Origin;
	private Vector2 Destination;

	private CollectRewardController Parent;

    public override bool Initialize(string name)
    {
        // The image stays hidden at the local origin until Collect places it and turns it on.
        base.Initialize(name);
        Reward.gameObject.SetActive(false);
        Reward.gameObject.transform.localPosition = Vector3.zero;
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        base.Exited();
    }

	public void Collect(RCRID type, Vector2 start, Vector2 dest, CollectRewardController ctrl, int index)
	{
		RewardId = type;
		Origin = start;
		Destination = dest;
		Parent = ctrl;

		string imageName = GameUtils.RCRIDToImageName(type);

		// Gems use a randomly coloured gem sprite at 0.4 scale instead of the image mapped from
		// the ID.
		if(type == RCRID.Gem)
		{
			imageName = GetGemImage();
			Reward.gameObject.transform.localScale = Vector3.one * 0.4f;
		}

		Reward.sprite = ResourceManager.GetSprite(imageName);
		Reward.gameObject.transform.position = start;
		Reward.gameObject.SetActive(true);

		// The integer Random.Range excludes its maximum, so each offset is 50 to 199. Index parity
		// sets the signs: index 0 gives (-x,-y), 1 gives (+x,-y), 2 gives (-x,+y), 3 gives
		// (+x,+y), and then the pattern repeats.
		int randomDirectionX = Random.Range(50, 200);
		int randomDirectionY = Random.Range(50, 200);

		if(index % 2 == 0)
		{
			randomDirectionX = -randomDirectionX;
		}

		if((index / 2) % 2 == 0)
		{
			randomDirectionY = -randomDirectionY;
		}

		float someSpeed = Random.Range(100, 200);
		// The destination is converted into Pivot's local space. The outward offset is then
		// subtracted, with z forced to 0, to get Pivot's end point.
		Vector3 line = Pivot.transform.InverseTransformPoint(dest);
		Vector3 target = line - new Vector3(randomDirectionX, randomDirectionY, line.z);

		// The outward time grows with the offset length. For example, an offset of (100,100) has
		// length ≈141.4, giving 0.5 + 0.42 ≈ 0.92 s. Pivot's travel time is random, between 0.75
		// and 1.5 s.
		float durationA = 0.5f + Vector3.Magnitude(new Vector3(randomDirectionX, randomDirectionY, 0)) * 0.003f;
		float durationB = Random.Range(0.75f, 1.5f);

		TweenComp comp = Tween.CreateComp("Thing");
		TweenSequence rewardSeq = comp.AddSequence(Reward.gameObject, null, 0f);
		rewardSeq.AddClip( Tween.LocalMoveTo(new Vector3(randomDirectionX, randomDirectionY, 0), durationA, EaseType.EaseOutCubic, 0f ) );

		TweenSequence pivotSeq = comp.AddSequence(Pivot.gameObject, null, 0.5f);
		pivotSeq.AddClip( Tween.LocalMoveTo(target, durationB, EaseType.EaseInQuint, 0f) );

		comp.OnComplete = new System.Action(Arrive);
		comp.Play();
	}

	public void Arrive()
	{
		Reward.gameObject.SetActive(false);
		// The image is hidden before the parent removes this module from its in-flight list.
		Parent.RecieveReward(this);
	}

	string GetGemImage()
	{
		// The range 0 to 4 yields only 0 to 3, so each case is reachable and default repeats blue.
		int rando = Random.Range(0, 4);

		switch(rando)
		{
			case 0:
			{
				return "Gem_Red";
			}
			case 1:
			{
				return "Gem_Pink";
			}
			case 2:
			{
				return "Gem_Purple";
			}
			case 3:
			{
				return "Gem_Blue";
			}
			default:
			{
				return "Gem_Blue";
			}
		}
	}
}
