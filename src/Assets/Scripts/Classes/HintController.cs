/*
 * Blinks a hint marker's sprites and destroys the marker after five seconds, on the next Move
 * signal, or at game end. The listeners added in Start are removed again in OnDestroy.
 */
using UnityEngine;

public class HintController : MonoBehaviour {
	private float LifeSpan;
	private float Life;
	SpriteRenderer[] MySprite;
	// Use this for initialization
	void Start () {
		LifeSpan = 5.0f;
		Life = 0.0f;
		MySprite = gameObject.GetComponentsInChildren<SpriteRenderer>();
		Signal.AddListener<Move>(SigType.Move, HandleMove, true) ;
		Signal.AddListener(SigType.EndGame, HandleEnd, true) ;
	}

	public void Initialize(PotentialMatch pm){
	}
	
	void Update () {
		Life += Time.deltaTime;
		//blinking
		float a = Mathf.Sin(Life * 2);
		// Maps a sine of -1 to 1 onto an alpha of about 0.33 to 1.0.
		a = (a+1)/3 + 0.33f;
		for(int i = 0; i < MySprite.Length; i ++){
			Color color = MySprite[i].color;
			MySprite[i].color = new Color(color.r, color.g, color.b, a);
		}
		
		if(Life > LifeSpan){
			Life = 0.0f;
			Destroy(gameObject);
		}
	}
	void OnDestroy(){
		Signal.RemoveListener<Move>(SigType.Move, HandleMove);
		Signal.RemoveListener(SigType.EndGame, HandleEnd);
	}
	void HandleMove(Move m){
		Destroy(gameObject);
	}
	public void HandleEnd(){
		Destroy(gameObject);
	}

	/// <summary>
	/// (0,1) needs no turn, and each other direction adds a 90-degree step about z. Rotate adds to
	/// the current rotation, so this should be called once per marker.
	/// </summary>
	public void SetDirection(Direction dir){
		if(dir.Equals(new Direction(0, 1))) {}
		else if(dir.Equals(new Direction(1, 0))){
			gameObject.transform.Rotate(new Vector3(0, 0, 90.0f));
		}
		else if(dir.Equals(new Direction(0, -1))){
			gameObject.transform.Rotate(new Vector3(0, 0, 180.0f));
		}
		else if(dir.Equals(new Direction(-1, 0))){
			gameObject.transform.Rotate(new Vector3(0, 0, 270.0f));
		}
	}
}
