/// <summary>
/// Called by the store dialogs when a purchase went through (success) or was given up (fail).
/// </summary>
public delegate void StoreButtonDelegate();
