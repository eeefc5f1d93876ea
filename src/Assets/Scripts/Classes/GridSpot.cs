/*
 * Tracks a grid cell's dirt level and keeps an indicator object in step with it.
 * CleanOneDirtyLevel lowers the level one step at a time. Whenever the level is set to or reaches
 * None, a ClearObstacle signal is sent and the indicator is destroyed.
 */
using UnityEngine;

public class GridSpot {
	
	[System.Flags]
	public enum DirtyLevel{
		None = 0,
		DirtyOne = 0x1,
		DirtyTwo = 0x2
	}
	
	private DirtyLevel mCurrentDirtyLevel = DirtyLevel.None;
	private GameObject mDirtyIndicator = null;
	
	public int Index{get{return mIndex;}}
	
	public void SetDirtyLevel(DirtyLevel value){
		mCurrentDirtyLevel = value;
		UpdateVisual();
	}
	
	private int mIndex;

	public GridSpot(int index, DirtyLevel setLevel){
		mIndex = index;
		SetDirtyLevel(setLevel);
	}

	public bool CleanOneDirtyLevel(){
		if(mCurrentDirtyLevel > 0){
			// The right shift steps DirtyTwo to DirtyOne, then DirtyOne to None. It returns true
			// only on the step that reaches None.
			mCurrentDirtyLevel = (DirtyLevel)((int)mCurrentDirtyLevel >> 1);
			UpdateVisual();
			if(mCurrentDirtyLevel == DirtyLevel.None) return true;
		}
		return false;
	}
	
	private void UpdateVisual(){
		if(mCurrentDirtyLevel != DirtyLevel.None){
			// Created on the first dirty level, at the tile's position.
			if(mDirtyIndicator == null){
				Object o = Resources.Load("Game/DirtyTile");
				mDirtyIndicator = Object.Instantiate(o) as GameObject;
				GameTile gt = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(mIndex);
				mDirtyIndicator.transform.position = gt.transform.position;
			}
			
			//disable all children.
			for(int i = 0; i < mDirtyIndicator.transform.childCount; i ++){
				mDirtyIndicator.transform.GetChild(i).gameObject.SetActive(false);
			}
			// Shows only the child named after the level, for example "DirtyTwo".
			Transform t = mDirtyIndicator.transform.Find(mCurrentDirtyLevel.ToString());
			if(t != null) t.gameObject.SetActive(true);
			
		}
		else{
			CleanupDirty();
		}
	}
	
	private void CleanupDirty()
	{
		Signal.Send<ObstacleClearObjective.ObstacleType>(SigType.ClearObstacle, ObstacleClearObjective.ObstacleType.Dirty);
		Object.Destroy(mDirtyIndicator);
	}
}
