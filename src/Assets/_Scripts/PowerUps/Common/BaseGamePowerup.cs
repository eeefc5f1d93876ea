/*
 * Adds board presentation to a power-up once it is selected: a highlight around its button, a
 * darkening overlay, and a looping shake on each tile index listed in ActiveTiles. Activate sets
 * the power-up activation lock and, in Speed levels, BoosterPauseTimer. When the 0.25 second
 * fade-in ends, only the activation lock is cleared. FinishHighlight fades the overlay out over
 * 0.5 seconds, then un-highlights the tiles, destroys the overlay and calls FinishCancel, which
 * clears both flags and runs FinishCancelAction once. ActiveSequences holds at most one shake per
 * tile, and RemoveObjects tears everything down in one call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseGamePowerup : BasePowerUp
{
	/// <summary>
	/// Keyed by tile index. StartShake kills and removes an existing entry first, so Add never
	/// meets a duplicate key.
	/// </summary>
	public Dictionary<int, TweenSequence> ActiveSequences;
	/// <summary>
	/// Grid indices to highlight and shake. Subclasses fill it before HighlightTiles, and the
	/// fade-out callback in FinishHighlight empties it.
	/// </summary>
	public List<int> ActiveTiles;
	
	/// <summary>
	/// Created by HighlightTiles when missing and reused otherwise. FinishHighlight destroys its
	/// object after the fade-out.
	/// </summary>
	protected SpriteRenderer mDarken;
	protected GameObject mButton;
	protected PowerButtonHighlight mHighlight;
	protected Vector3 mDefaultScale;
	
	/// <summary>
	/// Set by HighlightTiles and cleared by FinishHighlight. RemoveObjects uses it to call
	/// FinishHighlight only while an overlay exists, because FinishHighlight dereferences mDarken.
	/// </summary>
	private bool mHighlightActive = false;
	/// <summary>
	/// Run once by FinishCancel, then cleared so a later cancel does not repeat it.
	/// </summary>
	protected System.Action FinishCancelAction = null;
	
	public bool ButtonActive;
	
	public BaseGamePowerup()
	{
		ActiveSequences = new Dictionary<int, TweenSequence>();
		ActiveTiles = new List<int>();
	}
	
	/// <summary>
	/// Activate the specified i_button. Must be overridden for specifics
	/// </summary>
	public virtual void Activate(GameObject i_button)
	{
		// The base call locks the power-up, so Useable is false until Cancel or Complete.
		base.Activate();
		
		if (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
		{
			// ObjectiveManager.Update keeps the clock running during a booster, but freezes it
			// here once 5 or fewer whole seconds remain.
			Game.Instance.CurrentLevel.BoosterPauseTimer = true;
		}
		
		// Blocks other activations until FinishActivation or FinishCancel clears it.
		Game.Instance.PowerUps.ActivationLock = true;
	}
	
	public virtual void ActivateButton(GameObject i_button)
	{
		mButton = i_button;
		
		// A new button highlight is created on each call; RemoveObjects terminates it and drops
		// the reference.
		GameObject bgFab = ResourceManager.Create("PowerButtonHighlight");
		mHighlight = bgFab.GetComponent<PowerButtonHighlight>();
		mHighlight.Initialize(i_button.transform.position, Type);
		
		AudioManager.Instance.PlayCue("Audio/Cues/BoostSelect", 0, true);
		
		ButtonActive = true;
	}
	
	public void FinishHighlight()
	{
		mHighlightActive = false;
		
		// Runs only after the 0.5 second fade-out. Tiles are looked up again by index and
		// null-checked, because the tile or obstacle at an index can be gone by then.
		TweenSequence seq = Tween.CreateComp("Darken").AddSequence(mDarken.gameObject, () => {
			string currState = Game.Instance.PowerUps.State;
			
			for (int i = 0; i < ActiveTiles.Count; i++)
			{
				GameTile tile = Globals.Grid.GetGameTileAt(ActiveTiles[i]);
				
				if (tile != null)
				{
					tile.Highlight(false);
				}
				
				ObstacleTile o = Globals.Grid.GetObstacleTileAt(ActiveTiles[i]);
				
				if (o != null)
				{
					o.Highlight(false);
				}
			}
			
			ActiveTiles.Clear();
			
			UnityEngine.Object.Destroy(mDarken.gameObject);
			
			// The activation lock and the Speed-mode pause are released only after the overlay is
			// destroyed.
			FinishCancel();
		});
		
		seq.AddClip(Tween.OnUpdate(FadeOut, .5f)).Play();
		
		// Shakes are wrapped up at once rather than at the end of the fade, and the map is emptied
		// so StartShake can add fresh entries.
		foreach (var item in ActiveSequences.Values)
		{
			item.WrapUp();
		}
		
		ActiveSequences.Clear();
	}
	
	protected void FinishCancel()
	{
		Game.Instance.PowerUps.ActivationLock = false;
		
		if (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
		{
			Game.Instance.CurrentLevel.BoosterPauseTimer = false;
		}
		
		if(FinishCancelAction != null)
		{
			FinishCancelAction();
			FinishCancelAction = null;
		}
	}
	
	protected void RemoveObjects()
	{
		ButtonActive = false;
		
		if (ActiveSequences.Count > 0)
		{
			foreach (var item in ActiveSequences.Values)
			{
				item.WrapUp();					
			}
			
			ActiveSequences.Clear();
		}
		
		if (mHighlight != null)
		{
			mHighlight.Terminate();
			mHighlight = null;
		}
		
		if (mHighlightActive)
		{
			FinishHighlight();
		}
	}
	/// <summary>
	/// Linear scan of ActiveTiles; returns false when the list is empty.
	/// </summary>
	protected bool IsActiveTile(int index)
	{
		for (int i = 0; i < ActiveTiles.Count; i++)
		{
			if (ActiveTiles[i] == index)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Each index in ActiveTiles must hold a GameTile, because the tile is used here without a null
	/// check, unlike in FinishHighlight.
	/// </summary>
	protected void HighlightTiles()
	{
		mHighlightActive = true;
		
		if (mDarken == null)
		{
			GameObject darken = GameUtils.CreateDarkenAt750();
			mDarken = darken.GetComponent<SpriteRenderer>();
		}
		else
		{
			FadeOut(0);
		}
		
		// On completion this calls FinishActivation, which releases the activation lock while the
		// tiles stay highlighted and shaking.
		TweenSequence seq = Tween.CreateComp("Darken").AddSequence(mDarken.gameObject, FinishActivation);
		
		seq.AddClip(Tween.OnUpdate(FadeIn, .25f)).Play();
		
		for (int i = 0; i < ActiveTiles.Count; i++)
		{
			GameTile tile = Globals.Grid.GetGameTileAt(ActiveTiles[i]);
			tile.Highlight(true);
			
			ObstacleTile o = Globals.Grid.GetObstacleTileAt(ActiveTiles[i]);
			
			if (o != null)
			{
				o.Highlight(true);
			}
			
			// Restarts the tile's shake if it already had one.
			StartShake(tile);
		}
	}
	
	public void FinishActivation()
	{
		Game.Instance.PowerUps.ActivationLock = false;
	}
	
	/// <summary>
	/// Maps tween progress from 0..1 to alpha 0..0.4; for example, 0.5 gives alpha 0.2.
	/// </summary>
	protected void FadeIn(float val)
	{
		mDarken.color = new Color(0, 0, 0, val * 0.4f);
	}
	
	/// <summary>
	/// Mirror of FadeIn: 0 gives alpha 0.4 and 1 gives 0, so the overlay ends fully transparent.
	/// </summary>
	protected void FadeOut(float val)
	{
		mDarken.color = new Color(0, 0, 0, 0.4f - (val * 0.4f));
	}
	
	protected void StartShake(GameTile tile)
	{
		if (ActiveSequences.ContainsKey(tile.Index))
		{
			// The old shake is killed outright rather than wrapped up before the replacement is
			// stored.
			ActiveSequences[tile.Index].ForceKill();
			ActiveSequences.Remove(tile.Index);
		}

		TweenSequence seq = Tween.CreateComp("ShakeTile" + tile.Index).AddSequence(tile.gameObject);
		
		seq.AddClip(Tween.Shake(10f, new Vector2(0.025f, 0.025f), 3f, -1f, 0f));
		
		// Stored so StopShake, FinishHighlight or RemoveObjects can end it later.
		ActiveSequences.Add(tile.Index, seq);
		
		seq.Play();
	}
	
	protected void StopShake(int index)
	{
		// An index with no shake is ignored.
		if (!ActiveSequences.ContainsKey(index))
		{
			return;
		}
		
		ActiveSequences[index].WrapUp();
		
		ActiveSequences.Remove(index);
	}
	
	protected void ResetTiles(Vector3 i_defaultScale)
	{
		// Does nothing for an empty list or a zero scale. Otherwise each tile that still exists
		// returns to no rotation, the given scale and its grid position.
		if (ActiveTiles.Count > 0 && i_defaultScale != Vector3.zero)
		{
			for (int i = 0; i < ActiveTiles.Count; i++)
			{
				GameTile tile = Globals.Grid.GetGameTileAt(ActiveTiles[i]);
				
				if (tile != null)
				{
					tile.transform.rotation = Quaternion.Euler(Vector3.zero);
					tile.transform.localScale = i_defaultScale;
					tile.transform.position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(tile.Index);
				}
			}
		}
	}
}
