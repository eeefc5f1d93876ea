/*
 * Shows the player's picture above a map marker. Initialize loads the picture and makes both
 * renderers transparent. PlaceAboveMarker sizes and positions the marker over the map marker, then
 * drops it while fading it in. When a second marker is given, completion chains MoveToMarker,
 * which slides horizontally to that marker's container.
 */
using UnityEngine;

public class PlayerMarker : MonoBehaviour
{
	public SpriteRenderer Background;
	public SpriteRenderer Icon;

	void Update () 
	{
	
	}

	public void Initialize ()
	{
        SetPicture();
		var color = new Color (1f, 1f, 1f, 0f);
        Background.color = color;
        Icon.color = color;
	}

	public void PlaceAboveMarker (BaseMapMarker marker, BaseMapMarker toMarker = null)
	{
		if (marker == null) {
			return;
		}
		// A chained move uses a shorter 0.65 s drop instead of 1 s.
		var markerMovementTime = toMarker == null ? 1f : 0.65f;
		// At a map-marker scale of 0.4 this gives scale 1 and places the player 2 units above; at
		// 0.8 it gives scale 2 and 4 units above.
		var scale = marker.gameObject.transform.localScale.x / 0.4f;
		gameObject.transform.localScale = Vector3.one * scale;
		gameObject.transform.position = marker.transform.position + new Vector3(0f, 2f * scale, 0f);
		var anim = Tween.CreateComp ("PlayerMarkerAnimation");
		var animSequence = anim.AddSequence (gameObject);
		animSequence.AddClip (Tween.MoveTo (new Vector3(0f, -0.4f, 0f), markerMovementTime, EaseType.EaseOutCubic, 0f, true));
		var colorSequence = anim.AddSequence (gameObject);
		// Both sequences share the duration and easing, so the drop and the fade-in finish
		// together; the tween value becomes the alpha.
		colorSequence.AddClip (Tween.OnUpdate (UpdateMarker, markerMovementTime, EaseType.EaseOutCubic));
		if (toMarker != null) {
			anim.OnComplete = () => {
				MoveToMarker (toMarker);
			};
		}
		anim.Play ();
	}

	public void MoveToMarker (BaseMapMarker marker)
	{
		Logger.Log ("Move Player Marker to Map Marker: " + marker.Id, 1, LogTag.Map);
		// Only the x distance is covered; y and z stay where the drop left them.
		var delta = marker.Container.transform.position.x - gameObject.transform.position.x;
		var anim = Tween.CreateComp ("PlayerMarkerAnimation");
		var animSequence = anim.AddSequence (gameObject);
		animSequence.AddClip (Tween.MoveTo (new Vector3 (delta, 0f, 0f), 0.5f, EaseType.EaseInOutCubic, 0f, true));
		anim.Play ();
	}

	public void UpdateMarker (float val)
	{
		var color = new Color (1f, 1f, 1f, val);
		Background.color = color;
		Icon.color = color;
	}

    public void SetPicture()
    {
        Texture2D pictureTex = SaveUtils.GetCurrentPictureTexture(false);
        SetImage(pictureTex);
    }

    void SetImage(Texture2D tex)
    {
        // The sprite covers the whole texture with its pivot at the centre.
        Rect rec = new Rect(0, 0, tex.width, tex.height);
        Sprite sp = Sprite.Create(tex, rec, new Vector2(.5f, .5f));

        Icon.sprite = sp;
    }
}
