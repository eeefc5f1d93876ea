using System.Collections.Generic;

/// <summary>
/// A state machine of named states.  ForceSetState changes the state at once; SetState asks for a change that is made
/// on the machine's next Update.  A machine registers itself with GameControl, which updates it every frame.
/// </summary>
public class StateMachine
{
	private string mName;												// The name of the machine.
	private Dictionary<string, State> mStates = new Dictionary<string, State>();	// The states, by name.
	private string mCurrentState;										// The state the machine is in.
	private string mLastState;											// The state the machine was in before.
	private string mNextState;											// The state asked for by SetState, made on the next Update.

	/// <summary>
	/// The name of the state the machine is in.
	/// </summary>
	public string CurrentState
	{
		get { return mCurrentState; }
	}

	/// <summary>
	/// The name of the state the machine was in before the current one.
	/// </summary>
	public string LastState
	{
		get { return mLastState; }
	}

	/// <summary>
	/// Creates a state machine and registers it with GameControl.
	/// </summary>
	/// <param name="name">The name of the machine.</param>
	public StateMachine(string name)
	{
		mName = name;

		if (GameControl.Instance != null)
		{
			GameControl.Instance.RegisterStateMachine(this);
		}
	}

	/// <summary>
	/// Creates a state.
	/// </summary>
	/// <param name="name">The name of the state.</param>
	public State CreateState(string name)
	{
		State state = new State();
		mStates[name] = state;
		return state;
	}

	/// <summary>
	/// The state of a name, or null if there is none.
	/// </summary>
	public State GetState(string name)
	{
		State state;
		mStates.TryGetValue(name, out state);
		return state;
	}

	/// <summary>
	/// Starts the machine in a state.
	/// </summary>
	public void Begin(string name)
	{
		mNextState = null;
		mLastState = null;
		mCurrentState = name;

		State state = GetState(name);
		if (state != null && state.OnEnter != null)
		{
			state.OnEnter();
		}
	}

	/// <summary>
	/// Asks for a change of state, made on the machine's next Update.
	/// </summary>
	public void SetState(string name)
	{
		mNextState = name;
	}

	/// <summary>
	/// Changes the state at once: leaves the current state and enters the new one.
	/// </summary>
	public void ForceSetState(string name)
	{
		mNextState = null;
		ChangeState(name);
	}

	/// <summary>
	/// Whether the machine is in a state.
	/// </summary>
	public bool Is(string name)
	{
		return mCurrentState == name;
	}

	/// <summary>
	/// Makes the change of state asked for by SetState.
	/// </summary>
	public void Update()
	{
		if (mNextState != null)
		{
			string next = mNextState;
			mNextState = null;
			ChangeState(next);
		}
	}

	/// <summary>
	/// The machine's late update: its states have no late handlers, so nothing is done.
	/// </summary>
	public void LateUpdate()
	{
	}

	/// <summary>
	/// The machine's fixed update: its states have no fixed handlers, so nothing is done.
	/// </summary>
	public void FixedUpdate()
	{
	}

	private void ChangeState(string name)
	{
		State current = mCurrentState != null ? GetState(mCurrentState) : null;
		if (current != null && current.OnExit != null)
		{
			current.OnExit();
		}

		mLastState = mCurrentState;
		mCurrentState = name;

		State next = GetState(name);
		if (next != null && next.OnEnter != null)
		{
			next.OnEnter();
		}
	}
}
