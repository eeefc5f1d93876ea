/*
 * Fills one editor label from a level marker: it keeps the marker, looks up that marker's level
 * data and shows the level number, ID and name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMarkerModuleController : MonoBehaviour {
    public Text Title;
    public Text Name;
    public Text ID;

    public TempLevelMarker MapMarker { get; set; }
    public LevelData Data { get; set; }

	void Start() {
	
	}

    public void Initialize(TempLevelMarker marker) {
        MapMarker = marker;
        Data = Game.Instance.GetLevelDataFromUnorderedList(marker.Level);

        // With no matching level data, the label reads Empty and its other fields are blank.
        if(Data != null) {
            Title.text = "Level " + marker.Level;

            ID.text = Data.ID.ToString();
            Name.text = Data.Name;
        }
        else {
            Title.text = "Empty";
            Name.text = string.Empty;
            ID.text = string.Empty;
        }

    }
	
	// Update is called once per frame
	void Update() {
	
	}

    public void ChangeLevel() {
    }
}
