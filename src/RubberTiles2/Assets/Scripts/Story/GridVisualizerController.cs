/*
 * When the dialog enters, it builds an empty panel whose pixel size comes from the current level's
 * board rows and columns, and an empty "Grid" child under it.
 */
using UnityEngine;

public class GridVisualizerController : DialogController {
	public override bool Initialize(string name) {
		base.Initialize(name);
		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter() {
		base.Enter();

		// Each Enter builds a new "GridPanel" under this dialog.
		ConstructGrid();

		Entered();
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		Exited();
	}

	private void ConstructGrid() {
		var newPanel = new GameObject("GridPanel");
		// Passing false keeps the new object's local values rather than its world position.
		newPanel.transform.SetParent(gameObject.transform, false);
		var panelTransform = newPanel.AddComponent<RectTransform>();
		newPanel.AddComponent<CanvasRenderer>();

		Vector2 bounds = Game.Instance.CurrentLevel.Board.Grid.BoardDimensions; // these are the number of rows and columns.
		Vector3 dist = Utils.GetDistanceForUI(bounds); // this is the distance.
		// Utils.GetDistanceForUI returns a Vector3; only its x and y size the panel.
		panelTransform.sizeDelta = new Vector2(dist.x, dist.y); // this is the size in pixels.

		var gridObject = new GameObject("Grid");
		gridObject.transform.SetParent(newPanel.transform, false);
		gridObject.AddComponent<RectTransform>();
	}
}
