/// <summary>
/// Called with the tile action that waits on a particle effect when the effect has finished.
/// </summary>
public delegate void ParticleFinishedDelegate(TileAction action);
