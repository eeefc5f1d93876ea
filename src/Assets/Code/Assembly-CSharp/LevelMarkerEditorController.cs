/*
 * Builds a label for each level marker found under one scene so the markers can be picked out in
 * the map editor. Initialize gives this canvas the map camera and then builds the labels.
 * PopulateLevelLabels orders the markers by descending z, and CreateLevelEditorMarker spawns one
 * label module per marker under this canvas. The modules' controllers are kept in mMarkers in that
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelMarkerEditorController : MonoBehaviour {
   
	private Canvas mCanvas;
    private List<LevelMarkerModuleController> mMarkers = new List<LevelMarkerModuleController>();
    
	// Use this for initialization
	public void Initialize() {
		mCanvas = this.gameObject.GetComponent<Canvas>();

		// If no MapManager is found under the scene's parent object, the method stops here: the
		// canvas gets no camera and no labels are built.
		MapManager mapManager = SceneManager.Instance.GetParentObject().GetComponentInChildren<MapManager>();
		if(mapManager == null) {
			return;
		}

		Camera mapCam = mapManager.gameObject.GetComponent<Camera>();
		mCanvas.worldCamera = mapCam;

        PopulateLevelLabels();
	}

	public void Terminate() {
	}

	void Start() {
	}

	// Update is called once per frame
	void Update() {
	}

    private void PopulateLevelLabels() {
		// Get the level markers
		SceneController sc = SceneManager.Instance.GetSceneController("TestMap01");
		TempLevelMarker[] markers = sc.gameObject.GetComponentsInChildren<TempLevelMarker>();

		// Closest Distance to Furthest Order
		if(markers.Length == 0) {
			return;
		}

		// This is an insertion sort into descending z: each marker goes before the first entry
		// whose z it is not below. For example, z values 5, 10, 2 end up as [10, 5, 2].
		List<TempLevelMarker> ordered = new List<TempLevelMarker>();
		ordered.Add(markers[0]);
		for(int i = 1; i < markers.Length; i++) {
			for(int m = 0; m < ordered.Count; m++) {
				if(markers[i].gameObject.transform.position.z < ordered[m].gameObject.transform.position.z) {
					if(m == (ordered.Count - 1) || markers[i].gameObject.transform.position.z > ordered[m + 1].gameObject.transform.position.z) {
						ordered.Insert(m + 1, markers[i]);
						break;
					}
				}
				else {
					ordered.Insert(m, markers[i]);
					break;
				}
			}
		}

        mMarkers.Clear();
		for(int i = 0; i < ordered.Count; i++) {
			// Create Label in 2D
			Vector3 pos = ordered[i].gameObject.transform.position + new Vector3(0f, 2.5f, 0f);
			mMarkers.Add(CreateLevelEditorMarker(pos, ordered[i]));
		}
	}

	private LevelMarkerModuleController CreateLevelEditorMarker(Vector3 pos, TempLevelMarker marker) {
		GameObject module = ResourceManager.Create("LevelMarkerEditorModule");
		LevelMarkerModuleController controller = module.GetComponent<LevelMarkerModuleController>();
        controller.Initialize(marker);

		// The module is parented first and its world position is set afterwards, so the label
		// lands exactly at pos whatever local values the parenting kept.
		module.transform.SetParent(mCanvas.gameObject.transform, false);
		module.transform.position = pos;

		return controller;
	}
}
