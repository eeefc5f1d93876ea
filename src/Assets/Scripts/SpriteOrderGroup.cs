/// <summary>
/// The sorting-order base of a parallax layer (ParallaxObjectController.SpriteGroup), set on the scene objects;
/// the code only adds it to each sprite's order, and names no value.
/// </summary>
public enum SpriteOrderGroup
{
}
