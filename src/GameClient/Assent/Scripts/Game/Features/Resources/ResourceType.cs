/// <summary>
/// The kind of a ResourceData entry; the ResourceManager loads it from Game/Objects, Game/Sprites or Game/Materials.
/// </summary>
public enum ResourceType
{
	PrefabResource,
	SpriteResource,
	MaterialResource
}
