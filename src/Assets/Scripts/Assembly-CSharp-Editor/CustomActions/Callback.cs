/// <summary>
/// A signal listener that takes no arguments.
/// </summary>
public delegate void Callback();
