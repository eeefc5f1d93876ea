/// <summary>
/// A handler registered with the SaveLoadManager for the save file it loads.
/// </summary>
public delegate void LoadDelegate(SaveLoadManager.SaveLoadFile file);
