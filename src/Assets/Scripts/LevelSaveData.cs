/// <summary>
/// The saved results of a level (the "&lt;levelId&gt;_Results" record): best score, best star count and whether the
/// level complete sequence has run for it. SaveUtils.GetLevelSaveData fills it.
/// </summary>
public class LevelSaveData
{
	public int Score;
	public int StarCount;
	public bool AlreadyBeat;
}
