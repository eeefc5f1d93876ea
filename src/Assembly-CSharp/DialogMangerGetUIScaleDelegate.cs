/// <summary>
/// Gives DialogManager the scale of the UI canvas.
/// </summary>
public delegate float DialogMangerGetUIScaleDelegate();
