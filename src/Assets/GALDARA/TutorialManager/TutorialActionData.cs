using System;

/// <summary>
/// One action of a tutorial link in the tutorials data: the TutorialManager.TutorialActionType name and its arguments.
/// </summary>
[Serializable]
public class TutorialActionData
{
    public string Type;
    public string Args;
}
