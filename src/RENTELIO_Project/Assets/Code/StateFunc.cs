/// <summary>
/// A state's enter or exit handler.
/// </summary>
public delegate void StateFunc();
