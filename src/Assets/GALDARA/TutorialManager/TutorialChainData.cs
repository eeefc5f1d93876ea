using System;
using System.Collections.Generic;

/// <summary>
/// One tutorial chain in the tutorials data: its GUID, name, how many times it may run (Max, default 1) and its links.
/// </summary>
[Serializable]
public class TutorialChainData
{
    public int ID;
    public string Name;
    public string Max;
    public List<TutorialLinkData> Links = new List<TutorialLinkData>();
}
