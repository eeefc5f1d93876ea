/*
 * Loads dialog prefabs from Resources on demand, caches them by name, and tracks their live
 * instances in an active map and an inactive map, all through one shared instance created on first
 * use. Show, SetUpAndShowDialog and ForceGetDialog create instances or reuse existing ones; Show
 * moves inactive ones into the active map, and Hide and Remove call Exit on active controllers.
 * When a dialog is still entering or exiting, the request is deferred by replacing the
 * controller's completion callback with a retry. A modal counter, sibling re-sorting by
 * SortingOrder, and a DisableDialogs/EnableDialogs pair of CanvasGroup changes complete the shared
 * state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DialogManager
{
	/// <summary>
	/// Backing field for Instance; stays null until the first access creates it.
	/// </summary>
	private static DialogManager s_instance;

	/// <summary>
	/// Prefab cache keyed by dialog name; every instantiation path reads from here, so a name must
	/// be loaded into it before it can be shown.
	/// </summary>
	public Dictionary<string, GameObject> mDialogs = new Dictionary<string, GameObject>();
	/// <summary>
	/// Live instances currently shown or exiting, keyed by name; at most one instance per name,
	/// because Dictionary.Add throws on a duplicate key.
	/// </summary>
	public Dictionary<string, DialogController> mActiveDialogs = new Dictionary<string, DialogController>();
	/// <summary>
	/// Instantiated but deactivated instances, keyed by name; ShowUI moves an entry from here into
	/// the active map.
	/// </summary>
	public Dictionary<string, DialogController> mInactiveDialogs = new Dictionary<string, DialogController>();

	/// <summary>
	/// CanvasGroups changed by DisableDialogs, held so EnableDialogs can restore them later.
	/// </summary>
	public List<CanvasGroup> DisabledDialogs = new List<CanvasGroup>();

	/// <summary>
	/// Count of modal dialogs. ShowUI increments it when a modal instance is created or taken from
	/// the inactive map, Hide and Remove decrement it, and HideAll and RemoveAll reset it to zero.
	/// </summary>
	private int mModalCount = 0;

	/// <summary>
	/// Optional source for UIScale; while it is unset the scale defaults to 1.
	/// </summary>
	private DialogMangerGetUIScaleDelegate mGetScaleDelegate;
	private DialogEventDelegate mDialogExitedDelegate;
	private DialogEventDelegate mDialogEnteredDelegate;

	public Transform UIParent;
	public Transform AlertParent;
	public Transform ModuleParent;
	public Transform TutorialUIParent;

	/// <summary>
	/// Returns 1 when no scale delegate has been set through SetGetUIScaleDelegate.
	/// </summary>
	public float UIScale { get { if (mGetScaleDelegate != null) { return mGetScaleDelegate(); } return 1f; } }
	/// <summary>
	/// Reads only the x component of the tutorial root's local scale and returns -1 as a sentinel
	/// when TutorialUIParent is unset; that field is assigned directly, not by SetDialogParents.
	/// </summary>
	public float TutorialUIScale {
		get {
			if(TutorialUIParent == null) {
				Logger.Log("Exception! - There is no Tutorial UI", Logger.Level.ERROR, LogTag.Default);
				return -1f;
			}
			return TutorialUIParent.GetComponent<RectTransform>().localScale.x;
		}
	}

	/// <summary>
	/// Requires UIParent to be assigned, usually through SetDialogParents, and to carry a
	/// RectTransform.
	/// </summary>
	public Vector2 UISize { get { return UIParent.GetComponent<RectTransform>().sizeDelta; } }
	public bool ModalActive { get { return mModalCount > 0; } } 

	/// <summary>
	/// Lazily creates the shared manager on first access.
	/// </summary>
	public static DialogManager Instance { 
		get {
			if(s_instance == null)
			{
				s_instance = new DialogManager();
			}
			return s_instance;
		}
	}

	public DialogEventDelegate DialogExitedDelegate
	{
		get
		{
			return mDialogExitedDelegate;
		}
		set
		{
			mDialogExitedDelegate = value;
		}
	}

	public DialogEventDelegate DialogEnteredDelegate
	{
		get
		{
			return mDialogEnteredDelegate;
		}
		set
		{
			mDialogEnteredDelegate = value;
		}
	}

	public DialogManager(){
		Initialize ();
	}

	void Initialize () {
	}

	public void SetGetUIScaleDelegate(DialogMangerGetUIScaleDelegate getScaleDelegate)
	{
		mGetScaleDelegate = getScaleDelegate;
	}

	/// <summary>
	/// Stores the three parent transforms; TutorialUIParent is not set here.
	/// </summary>
	public void SetDialogParents(Transform uiParent, Transform alertParent, Transform moduleParent)
	{
		UIParent = uiParent;
		AlertParent = alertParent;
		ModuleParent = moduleParent;
	}
	
	/// <summary>
	/// Loads every asset under the editor dialogs folder into the cache and skips names already
	/// present; each asset is cast to GameObject, so any other asset type there makes the cast
	/// throw.
	/// </summary>
	private void LoadEditorDialogs()
	{
		var dialogs = Resources.LoadAll("GameEditor/Dialogs");
		
		for(int i = 0; i < dialogs.Length; ++i)
		{
			if(!mDialogs.ContainsKey(dialogs[i].name))
				mDialogs.Add(dialogs[i].name, (GameObject)dialogs[i]);
		}
	}
	
	/// <summary>
	/// Loads the prefab at "Dialogs/&lt;name&gt;" and caches it; returns false without touching the
	/// cache when nothing is found.
	/// </summary>
	bool LoadDialogController(string _name) {
		
		Logger.Log("Loading dialog " + _name, Logger.Level.INFO, LogTag.Default);
		
		GameObject prefab_dialog = Resources.Load<GameObject>("Dialogs/" + _name);
		
		if (prefab_dialog == null) {
			
			Logger.Log("Unable to load dialog: " + _name, Logger.Level.WARNING, LogTag.Dialogs);
			
			return false;
		}

		// The key is the loaded prefab's own name, and Add throws if that name is already cached.
		mDialogs.Add(prefab_dialog.name, prefab_dialog);
		return true;
	}

	/// <summary>
	/// Typed wrapper over Show; the cast throws if the returned controller is not a T, and null is
	/// passed through unchanged.
	/// </summary>
	public T Show<T>(string _name, System.Action _complete = null) where T : DialogController
	{
		var dialog = Show(_name, _complete);
		if (dialog == null) 
		{
			return null;
		}
		return (T)dialog; 
	}

	public DialogController Show( DialogType type ) { return Show( type.ToString() ); }

	/// <summary>
	/// Resolves a name to a controller and sends it to ShowUI or ShowAlert according to the Type on
	/// the prefab's DialogController.
	/// </summary>
	public DialogController Show( string name, System.Action onComplete = null ) {

		// An active dialog that is not exiting is returned as is, without calling Enter again; one
		// that is exiting falls through, so ShowUI can queue a re-show.
		if (mActiveDialogs.ContainsKey( name ) && !mActiveDialogs[name].IsExiting) {

			Logger.Log( "The Dialog " + name + " is already active", Logger.Level.INFO, LogTag.Default);

			return mActiveDialogs[ name ];

		}

		// Cache miss: loads the prefab, and a failed load returns null.
		if (!mDialogs.ContainsKey( name )) {

			if (!LoadDialogController(name))
			{
				return null;
			}
		}
		
		var controller = mDialogs[name].GetComponent<DialogController>();

		if (controller == null) {
			
			Logger.Log( "The Dialog " + name + " does not have a DialogController Component. Type" + mDialogs[ name ].GetType().ToString(), Logger.Level.INFO, LogTag.Default);
			
			return null;
		}

		// The Type is read from the prefab's component, not from a live instance.
		var dialogType = controller.Type;
		if( dialogType == DialogType.UI ) {

			return ShowUI<DialogController>( name, onComplete );

		} else if( dialogType == DialogType.Alert ) {

			return ShowAlert( name, onComplete );

		}

		// Any other Type, such as Module, is not shown through this path.
		return null;

	}

	public DialogController AddModule( DialogType type, DialogController dc, GameObject panel ) { return AddModule( type.ToString(), dc, panel ); }

	/// <summary>
	/// Instantiates a Module-type prefab as a child of panel and registers it with the owning
	/// controller dc; modules are not kept in the active or inactive maps.
	/// </summary>
	public DialogController AddModule( string name, DialogController dc, GameObject panel )
	{
		if( !mDialogs.ContainsKey( name ) ) {

			if (!LoadDialogController(name))
			{
				Logger.Log("The Module " + name + " could not be loaded.", Logger.Level.INFO, LogTag.Default);
				return null;
			}

		}

		var controller = mDialogs[name].GetComponent<DialogController>();

		if (controller == null) {
			
			Logger.Log( "The Module " + name + " does not have a DialogController Component.", Logger.Level.WARNING, LogTag.Dialogs);
			return null;
		}

		// Refuses prefabs whose Type is not Module, so ordinary dialogs cannot be nested this way.
		if( controller.Type != DialogType.Module ) {
			Logger.Log( "Warning! Tried to treat a dialog as a module: " + name, Logger.Level.WARNING, LogTag.Dialogs );
			return null;
		}

		// The new object is renamed to the requested name, dropping the "(Clone)" suffix so name
		// lookups match.
		var newObj	= GameObject.Instantiate( mDialogs[ name ] ) as GameObject;

		if( newObj == null ) {
			Logger.Log( "Warning: cound not instantiate Module: " + name, Logger.Level.INFO, LogTag.Default);
			return null;
		}

		newObj.name 		= name;

		var newController	= newObj.GetComponent<DialogController>();

		if( newController == null ) {
			Logger.Log( "The Dialog " + name + " does not have a controller.", Logger.Level.INFO, LogTag.Default);
			return null;
		}

		// Passing false keeps the prefab's local position, rotation and scale under the panel
		// instead of preserving its world placement.
		newObj.transform.SetParent( panel.transform, false );

		// The module is registered with its owner before Initialize runs, and ModuleParent is set
		// after it.
		dc.AddModule( newController );

		newController.Initialize( name );
		newController.ModuleParent = dc;

		return newController;

	}

	/// <summary>
	/// Detaches the module from its owner first, then exits it; a null module is still passed to
	/// the owner's RemoveModule.
	/// </summary>
	public void RemoveModule( DialogController module, DialogController controller ) {
		controller.RemoveModule( module );
		if( module != null )
			module.Exit(true);
	}

	/// <summary>
	/// Shows a UI dialog in one of three ways: re-enter an active instance, reactivate an inactive
	/// one, or instantiate a new one from the cache. The setup callback runs only on the
	/// new-instance path.
	/// </summary>
	DialogController ShowUI<T>( string name, System.Action onComplete, Action<T> setup = null ) where T : DialogController {

		// Check to see if it exists in Active Dialogs
		if( mActiveDialogs.ContainsKey( name ) ) {

			// Cannot enter dialog - Exit action has not been called!
			var activeDialog = mActiveDialogs[ name ];
			// The instance is still exiting, so entering now would collide with the running exit.
			if( activeDialog.IsExiting ) {

				Logger.Log("Cannot show the active dialog " + name + " yet, Exited() has not been called!", Logger.Level.INFO, LogTag.Default);

				// Replaces any existing ExitCompleteAction with a retry that clears IsExiting and
				// calls ShowUI again once the exit finishes; the exiting instance is returned
				// right away.
				activeDialog.ExitCompleteAction = () =>
				{
					activeDialog.IsExiting = false;
					this.ShowUI<T>(name, onComplete, setup);
				};	

				return activeDialog;
			}

			// Register complete function
			activeDialog.EnterCompleteAction = onComplete;
			// The modal counter is not incremented on this path, because the instance is already
			// in the active map.
			activeDialog.Enter();

			return mActiveDialogs[ name ];
		} 

		// Check to see if it exists in Inactive Dialogs
		if( mInactiveDialogs.ContainsKey( name ) ) {

			// Same deferral rule as for active dialogs: an inactive instance that is still exiting
			// gets a retry queued on its exit.
			var dialog = mInactiveDialogs[ name ];

			// Cannot enter dialog - Exit action has not been called!
			if( dialog.IsExiting ) {

				Logger.Log("Cannot show the inactive dialog " + name + " yet, Exited() has not been called!", Logger.Level.INFO, LogTag.Default);

				dialog.ExitCompleteAction = () =>
				{
					dialog.IsExiting = false;
					this.ShowUI<T>(name, onComplete, setup);
				};	

				return dialog;
			}

			// The remove comes before the add so the name is never in both maps at once.
			mInactiveDialogs.Remove( name );
			mActiveDialogs.Add( name, dialog );
			// Adds one for a modal dialog and zero otherwise, keeping ModalActive in step with the
			// active set.
			mModalCount += dialog.Modal ? 1 : 0;

			dialog.gameObject.SetActive( true );
			
			dialog.EnterCompleteAction = onComplete;
			dialog.Enter();

			SortActiveUIs();

			return dialog;
		}

		// If there is not already an instance of the dialog, create new.
		if( !mDialogs.ContainsKey( name ) ) {
			Logger.Log( "Dialog doesnt contain gameobject for: " + name, Logger.Level.INFO, LogTag.Default);
			return null;
		}

		// New-instance path: activated at once, unlike ForceGetDialog and CreateInactive, which
		// leave the object inactive.
		var dialogGameObject = GameObject.Instantiate(mDialogs[name]) as GameObject;
		dialogGameObject.name = name;
		dialogGameObject.SetActive(true);

		var controller = dialogGameObject.GetComponent<DialogController>();

		if (controller == null) {
			Logger.Log( "The Dialog " + name + " does not have a controller.", Logger.Level.INFO, LogTag.Default);
			return null;
		}

		controller.Name = name;

		// Counted as modal before setup, Initialize or Enter run.
		mModalCount += controller.Modal ? 1 : 0;
		
		// Registered as active before setup and Initialize, so code they trigger that looks up
		// this name already finds the instance.
		mActiveDialogs.Add( name, controller );
        // The cast to T throws if the prefab's controller is not a T.
        if (setup != null)
        {
            setup((T)controller);
        }
		// Initialize runs after setup, so setup can set values that Initialize reads.
		controller.Initialize( name );

		controller.EnterCompleteAction = onComplete;
		controller.Enter();

		// Re-sorts after each new active entry, so SortingOrder decides where it sits among its
		// siblings.
		SortActiveUIs();

	    return controller;
	}

	/// <summary>
	/// Instantiates a cached prefab deactivated and records it as inactive. It does not load from
	/// Resources, so the name must already be cached, and the Add throws if an inactive instance
	/// with that name exists.
	/// </summary>
	public DialogController CreateInactive( string name ) {
		
		if( !mDialogs.ContainsKey( name ) ) {
			Logger.Log( "The Dialog " + name + " does not exist", Logger.Level.INFO, LogTag.Default);
			return null;
		}

		// The object is deactivated only after Instantiate and GetComponent, so its own activation
		// callbacks may already have run.
		var newObj	= GameObject.Instantiate(mDialogs[name]) as GameObject;
		newObj.name	= name;

		var dialogController = newObj.GetComponent<DialogController>();

		if( dialogController == null ) {
			Logger.Log( "The Dialog " + name + " does not have a controller.", Logger.Level.INFO, LogTag.Default);
			return null;
		}

		dialogController.Name = name;

		newObj.SetActive(false);
		dialogController.Initialize(name);

		// Keyed by the controller's Name, which was just set to name.
		mInactiveDialogs.Add( dialogController.Name, dialogController );

		return dialogController;
	}

	/// <summary>
	/// Insertion-sorts the active dialogs by SortingOrder, then calls SetAsLastSibling on each in
	/// that order, so higher orders end up later among their siblings and render on top. Example:
	/// orders 2, 1, 2 give [2], then [1, 2], then [1, 2, 2].
	/// </summary>
	public void SortActiveUIs() {

		var sortedUIs = new List<DialogController>( mActiveDialogs.Values.Count );

		foreach (var dialog in mActiveDialogs.Values) {

			var index = 0;
			// The index becomes one past the last entry with an order less than or equal to this
			// one, so equal orders keep their dictionary iteration order.
			for( int i = 0; i < sortedUIs.Count; i++ ) {
				if( dialog.SortingOrder >= sortedUIs[i].SortingOrder ) {
					index = i + 1;
				}
			}

			if( index >= sortedUIs.Count ) {
				sortedUIs.Add( dialog );
			} else {
				sortedUIs.Insert( index, dialog );
			}
		}
		
		// Moving each to last in ascending order leaves the highest SortingOrder as the final
		// sibling.
		for( int i = 0; i < sortedUIs.Count; i++ ) {
			sortedUIs[i].gameObject.transform.SetAsLastSibling();
		}
	}

	public bool IsActiveUI( DialogController dialog ) {
		return mActiveDialogs.ContainsKey( dialog.Name );
	}

	public bool IsActiveUI( DialogType type ) { return IsActiveUI( type.ToString() ); }

	public bool IsActiveUI( string name ) {
		return mActiveDialogs.ContainsKey( name );
	}

	DialogController ShowAlert( string name, System.Action onComplete ) {

		return null;
	}

	public void Hide( DialogType type ) { Hide( type.ToString() ); }

	/// <summary>
	/// Exits an active dialog without removing it. An exit already under way is left alone, and an
	/// entry still running defers the hide until the entry completes.
	/// </summary>
	public void Hide( string name, System.Action onComplete = null ) {

		// A name missing from the prefab cache has never been loaded, so no instance can exist.
		if( !mDialogs.ContainsKey( name ) ) {
			Logger.Log( "The Dialog " + name + " has yet to be loaded.", Logger.Level.WARNING, LogTag.Dialogs);
			return;
		}
		
		// Check to see if it exists in Active Dialogs
		if( !mActiveDialogs.ContainsKey( name ) ) {
			Logger.Log( "The Dialog " + name + " is not currently active.", Logger.Level.INFO, LogTag.Default);
			return;
		}
		
		var dc = mActiveDialogs[name];

		// Replaces the pending EnterCompleteAction, so a callback passed to Show for this dialog
		// does not run; the replacement clears IsEntering and retries Hide.
		if ( dc.IsEntering ) {

			Logger.Log("Cannot hide " + name + " yet, Entered() has not been called!", Logger.Level.WARNING, LogTag.Default);

			dc.EnterCompleteAction = () =>
			{
				dc.IsEntering = false;		// to terminate any future or other hide/remove calls on enter
				Hide(name, onComplete);
			};
			return;
		}
		
		// Guards against a second Exit and a second modal decrement for the same dialog.
		if ( dc.IsExiting ) {

			Logger.Log("Dialog " + name + " is already exiting", Logger.Level.WARNING, LogTag.Dialogs);

			return;
		}

		dc.ExitCompleteAction = onComplete;

		// Decremented before Exit, so ModalActive turns false while the exit is still running.
		mModalCount -= mActiveDialogs[name].Modal ? 1 : 0;
		dc.Exit(false);
	}
	
	public void Remove( DialogType type ) { Remove( type.ToString() ); }

	/// <summary>
	/// Ends an active dialog through Exit(true), or terminates an inactive one right away, with the
	/// same entering and exiting deferral as Hide.
	/// </summary>
	public void Remove( string name, System.Action onComplete = null ) {
		
		if( !mDialogs.ContainsKey( name ) ) {
			Logger.Log( "The Dialog " + name + " has yet to be loaded.", Logger.Level.INFO, LogTag.Dialogs);
			return;
		}

		if( mActiveDialogs.ContainsKey( name ) ) {
			
			var dc = mActiveDialogs[name];

			if ( dc.IsEntering ) {

				Logger.Log("Cannot remove " + name + " yet, Entered() has not been called!", Logger.Level.WARNING, LogTag.Default);

				dc.EnterCompleteAction = () =>
				{
					dc.IsEntering = false;		// to terminate any future or other hide/remove calls on enter
					Remove(name, onComplete);
				};
				return;
			}

			if ( dc.IsExiting ) {

				Logger.Log("Dialog " + name + " is already exiting", Logger.Level.INFO, LogTag.Dialogs); 

				return;
			}

			dc.ExitCompleteAction = onComplete;

			mModalCount -= mActiveDialogs[name].Modal ? 1 : 0;
			dc.Exit(true);

		} else if( mInactiveDialogs.ContainsKey( name ) ) {
			// Inactive instances are terminated directly, dropped from the disabled list, and
			// taken out of the map, with no exit step.
			mInactiveDialogs[ name ].Terminate();
			RemoveDisabledDialog( mInactiveDialogs[ name ] );
			mInactiveDialogs.Remove( name );
		} else {
			Logger.Log( "The Dialog " + name + " does not exist and cannot be removed", Logger.Level.INFO, LogTag.Default);
		}

		// Runs on every path that gets past the cache check, including the not-found branch.
		SortActiveUIs();
	}
	
	/// <summary>
	/// Calls Exit(false) on every active dialog without the entering or exiting checks Hide makes,
	/// and resets the modal count to zero outright.
	/// </summary>
	public void HideAll() {
		
		foreach( var dialog in mActiveDialogs.Values )
			dialog.Exit(false);
		mModalCount = 0;
	}

	public void RemoveAll() {

		foreach( var dialog in mActiveDialogs.Values )
			dialog.Exit(true);
		mModalCount = 0;
	}
	
	/// <summary>
	/// Looks only at active dialogs and logs the whole registry on each call through PrintDialogs.
	/// </summary>
	public DialogController GetDialog(string name) {
		PrintDialogs();
		if(mActiveDialogs.ContainsKey(name)) {
			return mActiveDialogs[name];
		}
		
		Logger.Log("Error - could not get UI: " + name + " It may not be active.", Logger.Level.INFO, LogTag.Default);
		return null;
	}

	/// <summary>
	/// Returns an existing instance from either map; otherwise it loads the prefab if needed and
	/// creates a deactivated instance that is registered as inactive before Initialize runs.
	/// </summary>
	public DialogController ForceGetDialog(string name)
	{
		if(mActiveDialogs.ContainsKey(name)) {
			return mActiveDialogs[name];
		}

		if(mInactiveDialogs.ContainsKey(name)) {
			return mInactiveDialogs[name];
		}

		// Loads the prefab only when it is missing from the cache, and returns null if that load
		// fails.
		if( !mDialogs.ContainsKey( name ) && !LoadDialogController( name ) ) {
			return null;
		}

		var dialogGameObject = GameObject.Instantiate(mDialogs[name]) as GameObject;
		dialogGameObject.name = name;
		dialogGameObject.SetActive(false);

		var controller = dialogGameObject.GetComponent<DialogController>();

		if (controller == null) {
			Logger.Log( "The Dialog " + name + " does not have a controller.", Logger.Level.INFO, LogTag.Default);
			return null;
		}

		controller.Name = name;

		mInactiveDialogs.Add(name, controller);

		controller.Initialize(name);

		return controller;
	}

	/// <summary>
	/// Checks active instances, then inactive ones; the "as" cast returns null instead of throwing
	/// when the instance is not a T.
	/// </summary>
	public T GetDialog<T>(string name) where T : class
	{
		PrintDialogs();
		if(mActiveDialogs.ContainsKey(name)) {
			Logger.Log("UI " + name + " found in active list", Logger.Level.INFO, LogTag.Default);
			T dialog = mActiveDialogs[name] as T;
			return dialog;
		}
		
		if(mInactiveDialogs.ContainsKey(name)) {
			Logger.Log("UI " + name + " found in inactive list", Logger.Level.INFO, LogTag.Default);
			T dialog = mInactiveDialogs[name] as T;
			return dialog;
		}

		Logger.Log("Error - could not get UI: " + name, Logger.Level.INFO, LogTag.Default);
		return null;
	}

	/// <summary>
	/// Enhanced Show ui 
	/// </summary>
	/// <param name="name"></param>
	/// <param name="setup">this <code>Action</code> gets executed right after instantitation and before Initialize and Enter </param>
	/// <param name="onEnter"></param>
	public T SetUpAndShowDialog<T>( string name, System.Action<T> setup, System.Action onEnter = null ) where T : DialogController {


		// Returns null when the instance cannot be cast to T, or hands the request to ShowUI,
		// whose setup callback runs only when a fresh instance is created there.
		T dialogController = null;
		// Uses the live instance when it is active and not exiting, otherwise the prefab's
		// component. Either way only the type is checked, because ShowUI decides the real path.
		if( mActiveDialogs.ContainsKey( name ) && !mActiveDialogs[name].IsExiting)
		{
			Logger.Log( "The Dialog " + name + " is already active", Logger.Level.INFO, LogTag.Default);
			dialogController = (T) mActiveDialogs[name];
		} else {
			if( !mDialogs.ContainsKey( name ) && !LoadDialogController(name)) {
				Logger.Log( "Coul not Load Dialog: " + name, Logger.Level.ERROR, LogTag.Dialogs);
                return null;
			}
			// The cast throws an InvalidCastException, rather than returning null, when the
			// prefab's controller is not a T.
			dialogController = (T)mDialogs[name].GetComponent<DialogController>();
		}
		
		if (dialogController == null) 
		{
			Logger.Log( "The Dialog " + name + " does not have a DialogController Component. Type" + mDialogs[ name ].GetType().ToString(), Logger.Level.INFO, LogTag.Default);
			
			return null;
		}
        
        return (T)ShowUI<T>( name, onEnter, setup);

	}

	/// <summary>
	/// Searches the active map first, then the inactive map, and moves the first match to the last
	/// sibling position.
	/// </summary>
	public void MoveToFront( string name ) {

		if( mActiveDialogs.ContainsKey( name ) ) {
			
			mActiveDialogs[name].gameObject.transform.SetAsLastSibling();
			
		} else if( mInactiveDialogs.ContainsKey( name ) ) {
			
			mInactiveDialogs[name].gameObject.transform.SetAsLastSibling();
			
		} else {
			
			Logger.Log( "Dialog " + name + " not found.", Logger.Level.INFO, LogTag.Default);
			return;
		}

	}
	
	
	/// <summary>
	/// Same lookup as MoveToFront, but the match goes to the first sibling position.
	/// </summary>
	public void MoveToBack( string name ) {

		if( mActiveDialogs.ContainsKey( name ) ) {
			
			mActiveDialogs[name].gameObject.transform.SetAsFirstSibling();
			
		} else if( mInactiveDialogs.ContainsKey( name ) ) {
			
			mInactiveDialogs[name].gameObject.transform.SetAsFirstSibling();
			
		} else {
			
			Logger.Log( "Dialog " + name + " not found.", Logger.Level.INFO, LogTag.Default);
			return;
		}

	}

	/// <summary>
	/// Makes every active dialog non-interactable through a CanvasGroup and fades it to 0.35 alpha.
	/// Skips "UIHighlightDialog" and names starting with "Tutorial"; Tutorial-flagged dialogs and
	/// the fadeException name lose input but keep their alpha.
	/// </summary>
	public void DisableDialogs( string fadeException = "" ) {

		Logger.Log("WARNING!: Disabaling Dialogs", Logger.Level.WARNING, LogTag.Dialogs);

		foreach( var kvp in mActiveDialogs ) {

			// The length check keeps Substring from throwing on names shorter than eight
			// characters.
			if( kvp.Key == "UIHighlightDialog" || ( kvp.Key.Length >= 8 && kvp.Key.Substring(0,8) == "Tutorial" ) ) {

				continue;

			} else {

				// - Disable UIs
				var canvasGroup	= kvp.Value.gameObject.AddComponent<CanvasGroup>();

				// Falls back to the existing CanvasGroup when AddComponent yields null.
				if( canvasGroup == null ) {

					canvasGroup	= kvp.Value.gameObject.GetComponent<CanvasGroup>();
					
				}

				if( canvasGroup == null ) {

					continue;

				}

				canvasGroup.interactable = false;

				if( !kvp.Value.Tutorial && kvp.Value.Name != fadeException ) {
					canvasGroup.alpha = 0.35f;
				}

				// Recorded for EnableDialogs, which restores only what is in this list.
				DisabledDialogs.Add( canvasGroup );
			}

		}

	}
	
	/// <summary>
	/// Restores input and full alpha on every recorded group, including ones DisableDialogs never
	/// faded, then empties the list.
	/// </summary>
	public void EnableDialogs() {

		Logger.Log("Re-Enabaling Dialogs", Logger.Level.WARNING, LogTag.Dialogs);

		for( int i = 0; i < DisabledDialogs.Count; i++ ) {

			// Skips groups whose objects were destroyed after they were disabled.
			if(DisabledDialogs[i] == null)
				continue;

			DisabledDialogs[i].interactable = true;
			DisabledDialogs[i].alpha = 1f;
		}

		DisabledDialogs.Clear();
	}

	/// <summary>
	/// Matches by GameObject name, which the creation paths set to the dialog name, and removes
	/// only the first match.
	/// </summary>
	public void RemoveDisabledDialog( DialogController dc ) {

		for( int i = 0; i < DisabledDialogs.Count; i++ ) {
			var name = DisabledDialogs[i].gameObject.name;
			if( name == dc.Name ) {
				DisabledDialogs.RemoveAt( i );
				break;
			}
		}

	}
	
	/// <summary>
	/// Writes the prefab cache, active dialogs with their module names, and inactive dialogs to the
	/// log as one message.
	/// </summary>
	public void PrintDialogs() {

		string str = " --------------- Loaded Dialogs ------------------- \n";
		
		foreach( var dialog in mDialogs.Values )
			str += "     " + dialog.name + "\n";
		
		str += " --------------- Active Dialogs------------------- \n";

		foreach( var dialog in mActiveDialogs.Values ) {
			str += "     " + dialog.name + "\n";
			for( int i = 0; i < dialog.Modules.Count; i++ ) {
				str += "          - " + dialog.Modules[i].name + "\n";
			}
		}
		
		str += " --------------- InActive Dialogs------------------- \n";
		
		foreach( var dialog in mInactiveDialogs.Values )
			str += "     " + dialog.name + "\n";
		
		Logger.Log( str, Logger.Level.INFO, LogTag.Default);
	}
	
}
