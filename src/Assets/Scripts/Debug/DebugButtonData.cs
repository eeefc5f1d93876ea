/*
 * Holds a label, an Action to run and a DebugType, all set once through the constructor.
 */
using System;

public class DebugButtonData
{
    public string Label;
    public Action Function;
    public DebugType Type;

    public DebugButtonData(string name, Action func, DebugType type)
    {
        this.Label = name;
        this.Function = func;
        this.Type = type;
    }
}
