/// <summary>
/// Why the last asset bundle batch of the AssetBundleManager failed.
/// </summary>
public enum BundleStatus
{
	AssetError,
	NoConnection
}
