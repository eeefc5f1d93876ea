// Stand-in for the Unity engine (UnityEngine): GUIUtility, whose internal systemCopyBuffer is the clipboard.
namespace UnityEngine
{
	public class GUIUtility
	{
		internal static string systemCopyBuffer { get; set; }
	}
}
