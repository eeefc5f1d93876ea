/// <summary>
/// Told whether a Facebook login or request succeeded.
/// </summary>
public delegate void FacebookCallback(bool success);
