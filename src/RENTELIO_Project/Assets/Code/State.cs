/// <summary>
/// A named state of a StateMachine, with the handlers run when the machine enters and leaves it.
/// </summary>
public class State
{
	public StateFunc OnEnter;		// Run when the machine enters this state.
	public StateFunc OnExit;		// Run when the machine leaves this state.
}
