/// <summary>
/// The space an emitter's particles live in (VFXEmitterDesc.EmitSpace): in World space a particle stays where it was
/// emitted while the emitter moves on.
/// </summary>
public enum VFXSpace
{
	World
}
