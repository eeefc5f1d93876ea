/*
 * Plays a reward reveal: ShowReward fills the icon and amount, then runs a tween composition that
 * lifts the reward object, calls ShowBurst at its start time, and scales it up. On completion
 * EndAnimations hides the icon after a delay and runs the stored callback; Remove hides the
 * present and destroys the object a second later.
 */
using System;
using UnityEngine;

public class RewardControl : MonoBehaviour
{
	public SpriteRenderer RewardIcon;
	public GameObject RewardObj;
	public GameObject RewardEffect;
	public GameObject PresentObj;
	public TextMesh Amount;

	public Action end;
	
	void Start()
	{
		RewardIcon.gameObject.SetActive(false);
	}
	
	public void ShowReward(RewardData reward, Action endAction)
	{
		end = endAction;
		RewardIcon.sortingOrder = 899; //800 might be preferable, but we need to put cookies in front of the alert screen :(
		RewardIcon.gameObject.SetActive(true);  
		
		string imgName = GameUtils.RCRIDToImageName(reward.Reward.ID);
		RewardIcon.sprite = ResourceManager.GetSprite(imgName);
		Amount.text = reward.Reward.Quantity.ToString();
		// Quantities of two or more digits switch to font size 20.
		if(reward.Reward.Quantity > 9)
		{
			Amount.fontSize = 20;
		}

		TweenComp comp = Tween.CreateComp("ShowReward");
		TweenSequence seq = comp.AddSequence(RewardObj, ShowBurst, 0.58f);
		seq.AddClip(Tween.LocalMoveTo(new Vector3(0f, 6.5f, 0f), 0.4f, EaseType.EaseOutCubic));
		seq.AddClip(Tween.LocalMoveTo(new Vector3(0f, 5f, 0f), 0.5f, EaseType.EaseInOutQuad));
		seq.AddClip(Tween.Hold(Vector3.zero, 0.3f));
		TweenSequence seq2 = comp.AddSequence(RewardObj, null, 0.25f);
		seq2.AddClip(Tween.ScaleTo(Vector3.one * 1.25f, 0.65f, EaseType.EaseInOutQuad));
		comp.OnComplete = EndAnimations;
		comp.Play();
		
		AudioManager.Instance.PlayCue("Audio/Cues/PiePresentOpen");
	}
	
	
	public void ShowBurst()
	{
		// Maps the reward's position from the game camera to the alert camera through viewport
		// space, so the effect appears at the same screen point; z is then set to 0.
		Vector3 myPos = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(RewardObj.transform.position);
		Vector3 effectPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(myPos);
		RewardEffect.transform.position = new Vector3(effectPos.x, effectPos.y, 0);
		RewardEffect.SetActive(true);
		
		AudioManager.Instance.PlayCue("Audio/Cues/PieReward");
	}
	
	public void EndAnimations()
	{
		// With no callback stored, the icon stays visible.
		if(end != null)
		{
			Wait.For(0.8f,  () =>
				{
					RewardIcon.gameObject.SetActive(false);
					end();
				});
		}
	}

	public void Remove()
	{
		PresentObj.SetActive(false);
		Wait.For(1f,  () =>
			{
				Destroy(gameObject);
			});
	}


}
