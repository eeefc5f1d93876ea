/// <summary>
/// A handler that the SaveLoadManager calls with the save file before it writes it.
/// </summary>
public delegate void SaveDelegate(SaveLoadManager.SaveLoadFile file);
