using System;
using System.Collections.Generic;

/// <summary>
/// One link of a tutorial chain in the tutorials data. StartSignal and EndSignal are a SigType name or "Time";
/// the conditions are the cue's test data (the seconds to wait for "Time"). The actions run while the link is active.
/// </summary>
[Serializable]
public class TutorialLinkData
{
    public string StartSignal;
    public string StartCondition;
    public string EndSignal;
    public string EndCondition;
    public List<TutorialActionData> Actions = new List<TutorialActionData>();
}
