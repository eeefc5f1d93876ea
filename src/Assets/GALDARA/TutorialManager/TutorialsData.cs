using System;
using System.Collections.Generic;

/// <summary>
/// The tutorials data file (DataType.Tutorials, read as binary): every tutorial chain and the tool tip texts by name.
/// </summary>
[Serializable]
public class TutorialsData : DataFile
{
    public List<TutorialChainData> Tutorials = new List<TutorialChainData>();
    public Dictionary<string, string> ToolTips = new Dictionary<string, string>();
}
