/*
 * Turns raw Unity input into game events: each frame Update polls single and multi-finger touches,
 * the accelerometer and the Escape key, and a shared set of action methods sends the results
 * through Signal or passes tilt on to Game. A gesture is tracked across frames in instance fields.
 * TouchDown records the start point, and each movement measures the offset from it against
 * tolerances scaled by screen width to raise drag events and at most one swipe. Release resets
 * that state and adds a click for short drags. Mouse handling follows the same path, with Alt
 * turning the drag into a pinch, while keyboard handling maps keys to test actions and simulated
 * tilt. Touch-down, drag and release signals are held back while a modal dialog is open or a UI
 * button is selected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using System;
using System.IO;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour 
{
	/// <summary>
	/// Filled lazily by Instance from the object named "Main", then reused.
	/// </summary>
	private static InputManager _instance;
	/// <summary>
	/// Static so other code can read the modifier state through Alt and Shift; set and cleared on
	/// key down and key up in CheckKeyboardInputs.
	/// </summary>
	private static bool mAlt;
	private static bool mShift;

	public Vector2 InputPosition
	{
		get { return mCurrentInputPosition; }
	}
	public Vector2 LastTouch
	{
		get { return mLastPos; }
	}
	public Vector3 LastTilt
	{
		get { return mLastTilt; }
	}
	public Vector2 Drag
	{
		get { return mDrag; }
	}
	public bool Touching
	{
		get { return mTouching; }
	}
	public static bool Alt
	{
		get { return mAlt; }
	}
	public static bool Shift
	{
		get { return mShift; }
	}

	private float mSwipeTolerance;
	private float mDragTolerance;
	/// <summary>
	/// Set to 1 / Screen.width by Initialize, which turns pixel offsets into fractions of screen
	/// width. It stays zero until Initialize runs, so the drag and swipe tests cannot pass before
	/// then.
	/// </summary>
	private float mAspectMod;
	private bool mTouching;
	/// <summary>
	/// Becomes true on the first swipe of a gesture and is cleared only by Release, so each press
	/// raises at most one swipe.
	/// </summary>
	private bool mHasSwipped;
	/// <summary>
	/// Start point of the current gesture; mDrag is measured from here.
	/// </summary>
	private Vector2 mTouchDown;
	private Vector2 mLastPos;
	private Vector3 mLastTilt;
	/// <summary>
	/// Total offset from mTouchDown. TouchDown zeroes it, and Release uses its length to decide
	/// whether the gesture was a click.
	/// </summary>
	private Vector2 mDrag;
	/// <summary>
	/// Toggled by InputSelect and InputDeselect; while true the keyboard checks return at once.
	/// </summary>
	private bool mKeyboardInputActive;
	/// <summary>
	/// mPinch is the change in spread since the pinch began; mOriginalPinchDist is the spread at
	/// that start.
	/// </summary>
	private float mPinch;
	private float mOriginalPinchDist;

	/// <summary>
	/// Holds recent accelerometer samples; CheckTiltInputs averages however many it currently holds
	/// (its Size).
	/// </summary>
	private RingBuffer<Vector3> mTiltRing = new RingBuffer<Vector3>(4);
	private Vector2 mCurrentInputPosition;

	private float TiltUpdateTicker;
	/// <summary>
	/// Tilt is sampled at most once per 0.05 seconds of accumulated frame time.
	/// </summary>
	private float TiltUpdateTime = 0.05f;
	private int d_index = -1;


	private SliceCompleteBackgroundEffect slc;
	//---------------------------------------------------------
	// Singleton to support coroutines calling this
	//---------------------------------------------------------
	public static InputManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// The result is cached, so the search by name runs only while _instance is still
				// null.
				_instance = GameObject.Find("Main").GetComponent<InputManager>();
			}
			return _instance;
		}
	}

	//---------------------------------------------------------
	// Set default input values
	//---------------------------------------------------------
	public void Initialize()
	{
		// Example: on a 1080-pixel-wide screen a drag needs more than 0.01 * 1080 = 10.8 pixels
		// and a swipe more than 0.015 * 1080 = 16.2 pixels.
		mAspectMod = 1.0f / Screen.width;
		mSwipeTolerance = 0.015f;
		mDragTolerance = 0.01f;
	}

	//---------------------------------------------------------
	// Check touch, tilt and back button inputs
	//---------------------------------------------------------
	void Update()
	{
		// Touch runs first, so gesture state is up to date before tilt and back-button handling in
		// the same frame.
		CheckTouchInputs();

		CheckTiltInputs();
		CheckBackButton();

	}

	private void CheckBackButton()
	{
		// Unity also reports the Android back button as Escape.
		if(Input.GetKeyDown ( KeyCode.Escape ))
		{
			Signal.Send ( SigType.BackButton );
		}
	}

	private void CheckMouseInputs()
	{
		mCurrentInputPosition = Input.mousePosition;
		// With Alt held, the whole frame goes to pinch emulation and none of the normal drag,
		// swipe or hover handling below runs.
		if (Alt)
		{
			CheckAlternateMouseInputs();
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			TouchDown( Input.mousePosition );
			mLastPos = Input.mousePosition;
		}

		if (Input.GetMouseButton(0))
		{
			// mDrag is the total offset since the press; thisDrag is the movement since the last
			// frame, taken from mLastPos.
			mDrag = (Vector2)Input.mousePosition - mTouchDown;
			Vector2 thisDrag = (Vector2)Input.mousePosition - mLastPos;
			if(mTouching)
			{
				// Dragging fires on every frame past the tolerance, while Swipe fires only once
				// per press because of mHasSwipped.
				if( mDrag.magnitude * mAspectMod > mDragTolerance )
				{
					Dragging(thisDrag, mDrag);
				}
				
				if( mDrag.magnitude * mAspectMod > mSwipeTolerance && !mHasSwipped )
				{
					// The direction passed here equals mDrag, the total offset from the press
					// point.
					Swipe( mTouchDown, new Vector2(Input.mousePosition.x, Input.mousePosition.y) - mTouchDown );
				}
				
				//if mouse move occurred, then update
				mLastPos = Input.mousePosition;
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			Release( Input.mousePosition );
		}

		// Hover is sent on every frame, whether or not the button is held.
		Hover( Input.mousePosition );
	}

	void CheckAlternateMouseInputs()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// The anchor is pinned to x = 0 at the cursor's height, so the cursor's distance from
			// it stands in for the spread between two fingers. Example: a press at (300,200) gives
			// an anchor of (0,200) and a starting spread of 300. Moving to (400,200) then gives a
			// delta of 100 and a pinch of 100.
			TouchDown( new Vector2( 0f, Input.mousePosition.y ) );
			mLastPos = Input.mousePosition;
			mOriginalPinchDist = Vector2.Distance( mTouchDown, Input.mousePosition );
		}
		
		if (Input.GetMouseButton(0))
		{
			float totalPinchDistance = Vector2.Distance( mTouchDown, Input.mousePosition );
			float prevPinchDistance = Vector2.Distance( mTouchDown, mLastPos );
			float delta = totalPinchDistance - prevPinchDistance;
			
			mLastPos = Input.mousePosition;
			
			// The per-frame delta goes to Pinching alongside the running total measured from the
			// starting spread.
			mPinch = totalPinchDistance - mOriginalPinchDist;			

			Pinching( delta, mPinch );
		}

		if (Input.GetMouseButtonUp(0))
		{
			Release( Input.mousePosition );
		}
	}
	
	//---------------------------------------------------------
	// Parse input type and send coords
	//---------------------------------------------------------
	void CheckTouchInputs()
	{
		// Only an exact count of one is treated as a drag gesture; two fingers are a pinch, and
		// four or five are gesture signals.
		if(Input.touchCount == 1)
		{
			Touch t = Input.GetTouch(0);
			mCurrentInputPosition = t.position;
			if(t.phase == TouchPhase.Began)
			{
				mLastPos = t.position;
				TouchDown(t.position);
			}
			if(mTouching && t.phase == TouchPhase.Moved)
			{
				mDrag = t.position - mTouchDown;
				// Unity's deltaPosition is this touch's movement since the previous frame.
				Vector2 thisDrag = t.deltaPosition;
				if( mDrag.magnitude * mAspectMod > mDragTolerance )
				{
					Dragging(thisDrag, mDrag);
				}
				
				if( mDrag.magnitude * mAspectMod > mSwipeTolerance && !mHasSwipped )
				{
					Swipe( mTouchDown, mDrag );
				}
			}
			
			if(t.phase == TouchPhase.Ended)
			{
				Release( t.position );
			}
			// Updated on every frame of a single touch, whatever its phase.
			mLastPos = t.position;
		}
		if(Input.touchCount == 2)
		{
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);

			// The pinch baseline resets only when the second finger lands, not on later frames.
			if(t2.phase == TouchPhase.Began)
			{
				mPinch = 0f;
				mOriginalPinchDist = Vector2.Distance( t1.position, t2.position );
			}		

			if(t1.phase == TouchPhase.Moved || t2.phase == TouchPhase.Moved)
			{
				float thisDistance = Vector2.Distance( t1.position, t2.position );
				// Subtracting each delta rebuilds last frame's positions. Example: fingers 200
				// pixels apart that each moved 10 pixels outward were 180 apart, so delta is 20.
				float prevDistance = Vector2.Distance( t1.position - t1.deltaPosition, t2.position - t2.deltaPosition );
				float delta = thisDistance - prevDistance;
				mPinch = thisDistance - mOriginalPinchDist;

				Pinching( delta, mPinch );
			}

			// Only the first finger ending counts as a release of the pinch.
			if(t1.phase == TouchPhase.Ended)
			{
				Release( t1.position );
			}

		}

		if(Input.touchCount == 4)
		{
			// Fires once, on the frame the fourth finger lands.
			if( Input.GetTouch(3).phase == TouchPhase.Began )
			{
				Signal.Send ( SigType.FourFingerTouch );
			}
		}

		if(Input.touchCount == 5)
		{
			if( Input.GetTouch(4).phase == TouchPhase.Began )
			{
				Signal.Send ( SigType.FiveFingerTouch );
			}
		}
	}

	void CheckTiltInputs()
	{
		// Tilt is read only while a level is being played.
		if(Game.Instance == null || Game.Instance.CurrentState != GameState.LevelPlaying )
		{
			return;
		}

		TiltUpdateTicker += Time.deltaTime;
		if( TiltUpdateTicker < TiltUpdateTime )
		{
			return;
		}
		// The ticker is reset to zero rather than reduced by the interval, so any time past 0.05
		// seconds is dropped.
		TiltUpdateTicker = 0f;

		mTiltRing.Add(Input.acceleration);

		Vector3 totalValue = Vector3.zero;

		for(var i=0; i<mTiltRing.Size; i++)
		{
			var valueAtI = mTiltRing.ValueAt(i);
			totalValue += valueAtI;
		}

		// Averaging the buffered samples smooths accelerometer jitter before Game sees it.
		Vector3 average = totalValue / mTiltRing.Size;


		mLastTilt = average;
		Tilt( mLastTilt );
	}

	void CheckKeyboardInputs()
	{
		// Keeps typed text from firing the shortcuts below while a text input has focus.
		if( mKeyboardInputActive )
		{
			return;
		}

		// Alt+1, Alt+2 and Alt+3 jump to the first three markers of ChapterList[1]. Without Alt,
		// the return ends the whole method for this frame.
		if( Input.GetKeyUp ( KeyCode.Alpha1 ) )
		{
			if( !mAlt )
			{
				return;
			}
			long levelId = Game.Instance.ChapterList[1].Markers[0].Id;
			int levelIndex = Game.Instance.GetLevelIndexFromUnorderedList(levelId);
			Game.Instance.TransitionToLevel(levelIndex);
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha2 ) )
		{
			if( !mAlt )
			{
				return;
			}
			long levelId = Game.Instance.ChapterList[1].Markers[1].Id;
			int levelIndex = Game.Instance.GetLevelIndexFromUnorderedList(levelId);
			Game.Instance.TransitionToLevel(levelIndex);
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha3 ) )
		{
			if( !mAlt )
			{
				return;
			}
			long levelId = Game.Instance.ChapterList[1].Markers[2].Id;
			int levelIndex = Game.Instance.GetLevelIndexFromUnorderedList(levelId);
			Game.Instance.TransitionToLevel(levelIndex);
		}


		// Keys 4 and 5 send the same signals as four- and five-finger touches, then skip the rest
		// of the checks.
		if( Input.GetKeyUp ( KeyCode.Alpha4 ) )
		{
			Signal.Send(SigType.FourFingerTouch);
			return;
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha5 ) )
		{
			Signal.Send(SigType.FiveFingerTouch);
			return;
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha6 ) )
		{
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha7 ) )
		{
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha8 ) )
		{
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha9 ) )
		{
		}
		
		if( Input.GetKeyUp ( KeyCode.Alpha0 ) )
		{
		}

		// A stores the current time through SaveUtils.DebugTime; B reads it back into a local.
		if(Input.GetKeyDown( KeyCode.A) )
		{
			DateTime t = DateTime.Now;
			SaveUtils.DebugTime(t);
		}

		if(Input.GetKeyDown( KeyCode.B) )
		{
			DateTime t = SaveUtils.DebugTime();
			int blah = 0;
		}

		if(Input.GetKeyDown( KeyCode.C) )
		{
			DateTime dt = SaveUtils.GetDeviceMidnight();
		}
		if(Input.GetKeyDown( KeyCode.D) )
		{
			TimeSpan diff = DateTime.Now - Globals.ServerLoginTime;
		}

		// E builds redirect data that maps cohorts A and B to level and store file names under the
		// "Levels" and "Store" types, tags it with the tracking tag, and saves it as version "1".
		if(Input.GetKeyDown( KeyCode.E ) )
		{
			RedirectData rdRef = new RedirectData();
			RedirectCatalog levelRef = new RedirectCatalog();
			RedirectCatalog storeRef = new RedirectCatalog();
			levelRef.Cohorts = new Dictionary<string, string>();
			storeRef.Cohorts = new Dictionary<string, string>();

			rdRef.Types = new Dictionary<string, RedirectCatalog>();
			levelRef.Cohorts.Add("A", "LevelsData_23A.1.1.txt");
			levelRef.Cohorts.Add("B", "LevelsData_23B.1.1.txt");
			storeRef.Cohorts.Add("A", "StoreData_23A.1.1.txt");
			storeRef.Cohorts.Add("B", "StoreData_23B.1.1.txt");
			rdRef.Types.Add("Levels", levelRef);
			rdRef.Types.Add("Store", storeRef);
			rdRef.GameVersion = Globals.TrackingTag;

			DataManager.Instance.SerializeAndSaveNewVersion<RedirectData>( DataType.Redirect, rdRef, "1" );

		}

		// F builds content data in memory: one phrase, one pack per focus type, and one event
		// pack. The save call that follows writes the LevelsData fetched under "x" as version "1".
		if(Input.GetKeyDown( KeyCode.F ) )
		{
			ContentData cd = new ContentData();
			cd.Initialize();
			PhraseData phraseRef = new PhraseData();
			phraseRef.Initialize();
			phraseRef.Full = "Quality is never^an accident. It is^always the result of^intelligent effort";
			phraseRef.Phrase = "Quality is^never an^accident.";
			phraseRef.Source = "John Ruskin";
			phraseRef.ID = 0;
			PackGroupData pgRef = new PackGroupData();
			pgRef.Initialize();
			pgRef.PackGroupID = 1;
			LifeFocusType[] noThemes = Utils.GetEnumArray<LifeFocusType>();
			Dictionary<string, PackData> packs = new Dictionary<string, PackData>();
			for(int i=0; i<noThemes.Length; i++)
			{
				// None is skipped and Event is left out here because it gets its own EventPackData
				// below.
				if(noThemes[i] == LifeFocusType.None || noThemes[i] == LifeFocusType.Event)
				{
					continue;
				}
				PackData packRef = new PackData();
				packRef.Initialize();
				packRef.PhraseIDs.Add(0);
				packRef.Title = "default pack";
				packRef.SubTheme = "default subTheme";
				packRef.Theme = noThemes[i];
				packs.Add(noThemes[i].ToString(), packRef);
			}
			pgRef.Packs = packs;
			pgRef.PackLength = 1;
			pgRef.DevName = "DefaultPG";
			EventPackData epRef = new EventPackData();
			epRef.Initialize();
			epRef.Content.PhraseIDs.Add(0);
			epRef.Content.Title = "default pack";
			epRef.Content.SubTheme = "default subTheme";
			epRef.Content.Theme = LifeFocusType.Event;
			cd.PackGroups.Add(pgRef);
			cd.EventPacks.Add(epRef);

			LevelsData levelsRef = DataManager.Instance.GetData<LevelsData>(DataType.Levels, "x");

			DataManager.Instance.SerializeAndSaveNewVersion<LevelsData>( DataType.Levels, levelsRef, "1" );

		}

		if(Input.GetKeyDown( KeyCode.G ) )
		{
			// G works through DateTime string round-tripping and TimeSpan arithmetic; every result
			// stays in locals.
			DateTime t1 = DateTime.UtcNow;

			DateTime t2 = t1;
			string printDate = t1.ToString();
			DateTime parsedDate = DateTime.Parse(printDate);
			int minutes = 10;
			parsedDate.AddMinutes(minutes);
			t2 += new TimeSpan(0, minutes, 0);

			DateTime t5 = DateTime.UtcNow;
			TimeSpan ts = (t5-t1);

			for(int i=0; i<5; i++)
			{
				t1 = t1.Subtract(ts);
			}
		}

		if( Input.GetKeyDown( KeyCode.H ) )
		{
			
		}

		if( Input.GetKeyDown( KeyCode.I ) )
		{
			string str = "LEVELS LIST\n";

			for(int i=0; i<Game.Instance.FullLevelsData.LevelsList.Count; i++)
			{
				str += "Index: " + i + " Level: " + Game.Instance.FullLevelsData.LevelsList[i].ID + "\n";
			}
			Logger.Log( str, 2, LogTag.Data );
		}

		// J moves two tiles the same distance: one with a single 10-second clip, the other with
		// 1000 clips of 0.01 seconds each, so the two motions can be compared side by side.
		if( Input.GetKeyDown( KeyCode.J ) )
		{
			Vector3 from1 = Utils.WorldTopRight("Game") + new Vector3(-5.0f, 0.0f, 1.0f);
			Vector3 to1 = Utils.WorldTopRight("Game") + new Vector3(-2.0f, 0.0f, 1.0f);
			
			
			Vector3 to2f = Utils.WorldTopRight("Game") + new Vector3(-5.0f, -20.0f, 1.0f);
			Vector3 to2t = Utils.WorldTopRight("Game") + new Vector3(-2.0f, -20.0f, 1.0f);
			
			GameObject tile1 = ResourceManager.Create("GameTile", from1);
			GameObject tile2 = ResourceManager.Create("GameTile", to1);
			tile1.transform.position = from1;
			tile2.transform.position = to1;
			
			float time = 10.0f;
			
			TweenSequence seq1  = Tween.CreateSequence("Test1", tile1, null);
			
			seq1.AddClip(Tween.MoveTo(to2f,  time, EaseType.Linear));
			
			
			TweenSequence seq2  = Tween.CreateSequence("Test2",  tile2, null);
			for(int i=1; i <= 1000; i++)
			{
				// Clip i targets i/1000 of the way along the path. Example: i = 500 aims at the
				// midpoint.
				float perc = (float)i/(float)(1000);
				Vector3 finalPos = Vector3.Lerp(to1, to2t, perc);
				seq2.AddClip(Tween.MoveTo(finalPos, time/ (float)(1000), EaseType.Linear));
			}
			
			seq1.Play();
			seq2.Play();
		}

		if( Input.GetKeyDown( KeyCode.K ) )
		{

			// K saves rate conditions as version "1", each a set of named criteria with numeric
			// values.
			RateData rateRef = new RateData();
			RateCondition cond1 = new RateCondition();
			cond1.Criteria.Add( "SharedQuote", 0 );
			cond1.Criteria.Add( "HoursPassed", 20 );
			RateCondition cond2 = new RateCondition();
			cond2.Criteria.Add( "AfterLevel", 10 );
			cond2.Criteria.Add( "HoursPassed", 72 );
			cond2.Criteria.Add( "StarsEarned", 3 );
			rateRef.Conditions.Add( cond1 );
			rateRef.Conditions.Add( cond2 );

			DataManager.Instance.SerializeAndSaveNewVersion<RateData>( DataType.Rate, rateRef, "1" );
		}

		if( Input.GetKeyDown( KeyCode.L ) )
		{
			// L forces a login through the retention system.
			Game.Instance.Retention.ForceLogin();
		}

		if( Input.GetKeyDown( KeyCode.M ) )
		{
			string url = "https://files.example/team.crm/public/own-onwords/gameTest.txt";
			WebRequest request = WebRequest.Create (url);
			WebClient webClient = new WebClient ();
			webClient.Credentials = new NetworkCredential("team.crm", "<KEY_FINGERPRINT>");
			
			string Api = "<KEY_FINGERPRINT>";
			string path = "/Users/dev.user/.manta/Data/gameTest.txt";
			var headers = new Dictionary<string,string>();
			headers["Api-key"] = Api;
			headers["Content-Type"] = "application/txt";
			var ftpRequest = (FtpWebRequest)WebRequest.Create(url);
			ftpRequest.Method = "STOR";
			ftpRequest.Credentials = new NetworkCredential();
			
			var requestStream = ftpRequest.GetRequestStream ();
			
			// Read file/artwork and save bytes to upload file
			FileStream fs = File.OpenRead(path);
			int chunkSize = 1024; // set number of bytes to read at a time
			int bytes = 0;
			byte[] chunk = new byte[chunkSize];
			
			// Copies the file in chunks of up to 1024 bytes. The loop ends when Read returns 0 at
			// end of file, after a zero-length write.
			do
			{
				bytes = fs.Read(chunk, 0, chunkSize); // read up to (chunkSize) many bytes out
				requestStream.Write(chunk, 0, bytes); // write up to (chunkSize) many bytes to the serrver
			}
			while(bytes != 0);
			
			fs.Close(); // good manners/practice to close file when done reading from it
			requestStream.Close(); // Ditto
			
			Logger.Log("UPLOAD COMPLETE", 3);
			System.Diagnostics.Process.Start("/Applications/Utilities/Terminal.app/Contents/MacOS/Terminal");
		}

		if( Input.GetKeyDown( KeyCode.N ) )
		{
			GameObject testTile = ResourceManager.Create("GameTile");
			testTile.transform.localPosition = Vector3.zero;
			
			TweenComp testComp = Tween.CreateComp("test");
			TweenSequence shakeSeq = testComp.AddSequence( testTile, null );
			// N shakes a tile. OnComplete destroys it, and Wait.For stops the composition after 10
			// seconds.
			shakeSeq.AddClip( Tween.Shake( 8f, new Vector2(0.05f, 0.05f), 7f ) );
			
			testComp.OnComplete = delegate {
				Destroy(testTile);
			};
			
			testComp.Play();
			
			Wait.For( 10f, delegate {
				
				testComp.Stop();
			});
		}

		if( Input.GetKeyDown( KeyCode.O ) )
		{
            // O opens the auto-player settings dialog and skips the remaining checks.
            DialogManager.Instance.Show("AutoPlayerSettingsDialog", null);
			return;
			
		}

		if( Input.GetKeyDown( KeyCode.P ) )
		{
			// P with Alt prints chapter and theme progress; without Alt it calls the pause handler
			// with true.
			if( mAlt )
			{
				Game.Instance.Progress.PrintChapterAndThemeProgress();
			}
			else
			{
				Game.Instance.OnApplicationPause(true);
			}
		}

		if( Input.GetKeyDown( KeyCode.Q ) )
		{
			RewardsData rewardsTest = new RewardsData();
			RewardData breakReward = new RewardData();
			TORREMEX breakTorremex = new TORREMEX();
			breakTorremex.ID = RCRID.PowerUpBreak;
			breakTorremex.Quantity = 1;
			breakReward.Reward = breakTorremex;
			breakReward.Message = "A Break Tile Boost!";

			// Q saves rewards data in which the same track object is added twice, and it holds the
			// same reward twice.
			RewardTrack daily = new RewardTrack();
			daily.Rewards.Add( breakReward );
			daily.Rewards.Add( breakReward );

			rewardsTest.Tracks.Add( daily );
			rewardsTest.Tracks.Add( daily );

			DataManager.Instance.SerializeAndSaveNewVersion<RewardsData>( DataType.Rewards, rewardsTest, "1" );
		}

		if( Input.GetKeyDown( KeyCode.R ) )
		{
			// R shows the generic dialog, with TestSetup as the callback that fills in its text.
			DialogManager.Instance.SetUpAndShowDialog<GenericDialogController>("GenericDialog", TestSetup, null);
		}

		if( Input.GetKeyDown( KeyCode.S ) )
		{
			GameObject go = GameObject.Find ("Main Camera");
			if (go != null) {
				// S and W move the camera down or up by one frame's time in world units, once per
				// key press.
				go.transform.Translate (new Vector3 (0f, -Time.deltaTime, 0f));
			}
		}

		if( Input.GetKeyDown( KeyCode.T ) )
		{

		}
		
		if( Input.GetKeyDown( KeyCode.U ) )
		{
			GameObject g = ResourceManager.Create("GameTile");
			
			TweenComp testComp = Tween.CreateComp("test");
			// U runs two sequences on one tile in one composition: a 4-second move plus a squash
			// and a stretch of 1.5 seconds each. The composition's OnComplete destroys the tile.
			TweenSequence moveSeq = testComp.AddSequence( g, null );
			moveSeq.AddClip( Tween.MoveTo( new Vector3(4,0,0), 4f, EaseType.Linear) );
			
			TweenSequence squashSeq = testComp.AddSequence( g, null );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(1.9f, 0.25f, 1f), 1.5f, EaseType.EaseOutCubic).RelativeTo(new Vector3(0f, -0.75f, 0f), true) );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(0.25f, 1.9f, 1f), 1.5f, EaseType.EaseInCubic).RelativeTo(new Vector3(0f, -0.75f, 0f), true) );
			
			testComp.OnComplete = delegate {
				Destroy(g);
			};
			
			testComp.Play();
		}

		if ( Input.GetKeyDown( KeyCode.V ) )
		{
			Game.Instance.MovesManager.EvaluateAllMoves();
			Game.Instance.MovesManager.PrintPossibleMoves();
		}
		
		if ( Input.GetKeyDown( KeyCode.W ) )
		{
			GameObject mainCamera = GameObject.Find ("Main Camera");
			if (mainCamera != null) {
				mainCamera.transform.Translate (new Vector3 (0f, Time.deltaTime, 0f));
			}
		}

		if ( Input.GetKeyDown( KeyCode.X ) )
		{
			GameObject testTile = ResourceManager.Create("GameTile");
			
			// X attaches the tile's destruction to the sequence's own callback rather than to a
			// composition's OnComplete.
			TweenSequence testSeq = Tween.CreateComp("test").AddSequence( testTile, delegate {
				
				Destroy(testTile);
			});
			
			testSeq.AddClip( Tween.MoveTo( new Vector3(2, 0, 0), 1f, EaseType.Linear ) );
			testSeq.AddClip( Tween.MoveTo( new Vector3(0, 2, 0), 1f, EaseType.Linear, 0f, true ).PingPong(2) );
			testSeq.PingPong(3);
			testSeq.Play();
		}

		if ( Input.GetKeyDown( KeyCode.Y ) )
		{
			GameObject testTile = ResourceManager.Create("GameTile");
			
			TweenComp testComp = Tween.CreateComp("test");
			// Y plays a bounce by running the position track and the scale track in parallel on
			// the same tile.
			TweenSequence bounceSeq = testComp.AddSequence( testTile, null );
			bounceSeq.AddClip( Tween.Hold( Vector3.zero, 0.73f, true ) );
			bounceSeq.AddClip( Tween.MoveTo( new Vector3(0, 6, 0), 0.8f, EaseType.EaseOutQuad) );
			bounceSeq.AddClip( Tween.MoveTo( new Vector3(0, 0, 0), 1f, EaseType.EaseInCubic) );
			
			TweenSequence squashSeq = testComp.AddSequence( testTile, null );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(1.4f, 0.25f, 1f), 0.5f, EaseType.EaseOutCubic).RelativeTo(new Vector3(0f, -0.75f, 0f), true) );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(0.75f, 1.5f, 1f), 0.4f, EaseType.EaseInCubic).RelativeTo(new Vector3(0f, -0.75f, 0f), true) );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(1.2f, 0.8f, 1f), 0.9f, EaseType.EaseInOutCubic) );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(1f, 1f, 1f), 0.7f, EaseType.EaseInOutCubic) );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(1.6f, 0.2f, 1f), 0.3f, EaseType.EaseOutCubic).RelativeTo(new Vector3(0f, -0.75f, 0f), true) );
			squashSeq.AddClip( Tween.ScaleTo( new Vector3(0.75f, 1.4f, 1f), 0.3f, EaseType.EaseInCubic).RelativeTo(new Vector3(0f, -0.75f, 0f), true) );
			
			testComp.OnComplete = delegate {
				Destroy(testTile);
			};
			
			testComp.Play();
		}
		
		if ( Input.GetKeyDown( KeyCode.Z ) )
		{
			// Z prints the bits of 1 and of 0, then sets bit 0 and logs what is read back from it.
			int storedBits = 1;
			BitUtil.PrintBits( storedBits );

			storedBits = 0;
			BitUtil.PrintBits( storedBits );

			BitUtil.SetBits( 0, true, ref storedBits );
			bool fromGett = BitUtil.ReadBitsAsBool( 0, storedBits );
			Logger.Log( "bool value at 0 = " + fromGett, 2, LogTag.Data );
		}

		//REALLY Bad Logic
		if( Input.GetKeyDown(KeyCode.LeftShift) )
		{
			// Only the left Shift key is tracked, while either Alt key sets mAlt.
			mShift = true;
		}
		if( Input.GetKeyUp(KeyCode.LeftShift) )
		{
			mShift = false;
		}
		//REALLY Bad Logic
		if( Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt) )
		{
			// These updates sit at the end of the method, so a frame that returned earlier leaves
			// modifier state unchanged.
			mAlt = true;
		}
		if( Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt) )
		{
			mAlt = false;
		}

		if ( Input.GetKey( KeyCode.LeftArrow ) )
		{
			// Arrow keys nudge the simulated tilt by 0.01 per frame while held, clamp at ±1 and
			// fix z at -1. Example: x at -0.995 snaps to -1, while x at 0.5 becomes 0.49.
			float newX = mLastTilt.x <= -0.99f ? -1f : mLastTilt.x - 0.01f;
			mLastTilt = new Vector3( newX, mLastTilt.y, -1f );
			Tilt( mLastTilt );
		}
		
		if ( Input.GetKey( KeyCode.RightArrow ) )
		{
			float newX = mLastTilt.x >= 0.99f ? 1f : mLastTilt.x + 0.01f;
			mLastTilt = new Vector3( newX, mLastTilt.y, -1f );
			Tilt( mLastTilt );
		}
		
		if ( Input.GetKey( KeyCode.UpArrow ) )
		{
			float newY = mLastTilt.y >= 0.99f ? 1f : mLastTilt.y + 0.01f;
			// Up and Down keep the current x and change only y.
			mLastTilt = new Vector3( LastTilt.x, newY, -1f );
			Tilt( mLastTilt );
		}
		
		if ( Input.GetKey( KeyCode.DownArrow ) )
		{
			float newY = mLastTilt.y <= -0.99f ? -1f : mLastTilt.y - 0.01f;
			mLastTilt = new Vector3( LastTilt.x, newY, -1f );
			Tilt( mLastTilt );
		}
	}

	public void TestSetup( GenericDialogController gdc )
	{
		// Passed to SetUpAndShowDialog so the dialog is filled once it has been created.
		gdc.SetData( "This is a test of the emergency Broadcast system, using a function.", null );
	}

	//---------------------------------------------------------
	// Input Actions
	//---------------------------------------------------------
	void TouchDown( Vector2 t )
	{
		// Gesture state is recorded before the modal check, so later drag and release tracking
		// stays consistent even when this signal is held back.
		mTouching = true;
		mTouchDown = t;
		mDrag = Vector2.zero;

		if( DialogManager.Instance.ModalActive || WasJustAButton() )
		{
			return;
		}

		Signal.Send<Vector2>( SigType.TouchDown, t );
	}

	/// <summary>
	/// thisDistance is the per-frame change in spread and totalDistance the change since the pinch
	/// began. Only a modal dialog blocks it; a selected button does not.
	/// </summary>
	void Pinching( float thisDistance, float totalDistance )
	{
		if( DialogManager.Instance.ModalActive )
		{
			return;
		}
		
		Signal.Send<float, float>( SigType.Pinch, thisDistance, totalDistance );
	}

	void Dragging(Vector2 thisDrag, Vector2 totalDrag)
	{
		// Each frame's drag is dropped while a dialog is modal or a button is selected.
		if( DialogManager.Instance.ModalActive || WasJustAButton() )
		{
			return;
		}

		Signal.Send<Vector2, Vector2>( SigType.HoldingDown, thisDrag, totalDrag );
	}

	void Release( Vector2 t )
	{
		// Both flags are cleared before the early return, so the next press starts fresh even if
		// this release is held back.
		mTouching = false;
		mHasSwipped = false;

		if( DialogManager.Instance.ModalActive || WasJustAButton() )
		{
			return;
		}

		Signal.Send<Vector2>( SigType.Release, t );

		// A total offset under 10 pixels also counts as a click.
		if( mDrag.magnitude < 10f)
			 Click(t);
	}

	void Hover( Vector2 t )
	{
		// Sent without any modal or button check.
		Signal.Send<Vector2>( SigType.Hover, t);
	}

	void Swipe( Vector2 start, Vector2 dir )
	{
		if( DialogManager.Instance.ModalActive )
		{
			return;
		}

		// The flag is set only when the swipe is actually sent, so a swipe blocked by a modal can
		// still fire later in the same press.
		mHasSwipped = true;
		Signal.Send<Vector2, Vector2>( SigType.Swipe, start, dir );
	}

	void Tilt ( Vector3 tilt )
	{
		// Both accelerometer and arrow-key tilt end up here.
		Game.Instance.HandleTilt(tilt);
	}

	void Click( Vector2 t )
	{
		Signal.Send<Vector2>(SigType.Click, t);
	}
	
	void SendSkip( )
	{
		// Sends the skip signal.
		Signal.Send(SigType.Skip);
	}

	public void InputSelect()
	{
		// Called when a text input gains focus, to turn off keyboard shortcuts.
		mKeyboardInputActive = true;
	}

	public void InputDeselect()
	{
		mKeyboardInputActive = false;
	}

	private bool WasJustAButton()
	{
		// Returns true only when the current EventSystem has a selected object that carries a
		// Button. That lets touch-down, drag and release on UI buttons be kept out of game input.
		if(EventSystem.current == null )
		{
			return false;
		}

		EventSystem es = EventSystem.current;
		if(!es.currentSelectedGameObject)
		{
			return false;
		}
		
		if(es.currentSelectedGameObject.GetComponent<Button>() == null)
		{
			return false;
		}
		
		return true;
	}
}
