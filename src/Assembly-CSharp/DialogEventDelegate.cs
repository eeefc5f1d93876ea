/// <summary>
/// Called by DialogManager's listeners when a dialog has entered or exited.
/// </summary>
public delegate void DialogEventDelegate();
