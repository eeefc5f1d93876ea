/// <summary>
/// The kinds of camera behaviour that the CameraManager can attach to a camera.  The game defines none.
/// </summary>
public enum CBType
{
}
