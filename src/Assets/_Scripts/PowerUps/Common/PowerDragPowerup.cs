using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drag power-up (PowerDrag): the player touches a tile and drags through the tiles beside each other; on release
/// a splash of water removes every tile of the path.
/// </summary>
public class PowerDragPowerup : BaseGamePowerup
{
	private List<int> mPath = new List<int>();
	private bool mDragging;
	private bool mUsed;								// The path is being removed: further touches wait for the end.

	public PowerDragPowerup()
	{
		Type = PowerUpType.PowerDrag;
		ID = GameUtils.GetRCRIDForPowerUpType(Type);
	}

	public override void Activate(GameObject i_button)
	{
		base.Activate(i_button);
		ActivateButton(i_button);
		mPath.Clear();
		mDragging = false;
		mUsed = false;
		mDefaultScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
		ActiveTiles.Clear();
		ActiveTiles.AddRange(PowerUpManager.GetSelectableTiles(false));
		HighlightTiles();
	}

	public override void TileSelect(GameTile tile)
	{
		if (mUsed || !IsActiveTile(tile.Index))
		{
			return;
		}
		mPath.Clear();
		mDragging = true;
		AddToPath(tile.Index);
	}

	/// <summary>
	/// The finger moved: the tile under it joins the path when it is beside the path's last tile.
	/// </summary>
	public override void Drag(Vector2 delta)
	{
		if (!mDragging)
		{
			return;
		}
		Vector3 pos = CameraManager.Instance.ScreenToWorldPos(InputManager.Instance.InputPosition);
		int index = Globals.Grid.GetIndexAt(pos);
		if (mPath.Contains(index) || !IsActiveTile(index))
		{
			return;
		}
		if (!Globals.Grid.GetIndicesAdjacent(mPath[mPath.Count - 1]).Contains(index))
		{
			return;
		}
		AddToPath(index);
	}

	private void AddToPath(int index)
	{
		mPath.Add(index);
		StopShake(index);
	}

	/// <summary>
	/// The finger left the board: the tiles of the path are removed; the highlight goes once they are
	/// (ActionGetters.GetDragRemovalActions finishes it and completes the power-up).
	/// </summary>
	public override void Release(Vector2 pos)
	{
		if (!mDragging)
		{
			return;
		}
		mDragging = false;
		mUsed = true;
		List<int> remove = new List<int>(mPath);
		mPath.Clear();

		ButtonActive = false;
		if (mHighlight != null)
		{
			mHighlight.Terminate();
			mHighlight = null;
		}
		ResetTiles(mDefaultScale);
		Globals.Board.HandleDragRemoval(remove, this);
	}

	public override void Cancel(System.Action endAction = null)
	{
		mPath.Clear();
		mDragging = false;
		RemoveObjects();
		ResetTiles(mDefaultScale);
		base.Cancel(endAction);
	}

	public override void Complete()
	{
		TelemetryManager.ProcessUsePowerup(Type);
		base.Complete();
	}
}
