/// <summary>
/// A power-up was used during the level.
/// </summary>
[System.Serializable]
public class TelemetryPowerUpEvent : TelemetryEvent
{
	public PowerUpType Type;

	public TelemetryPowerUpEvent (PowerUpType type)
	{
		TelemetryCategory = TelemetryType.UsePowerup;
		Type = type;
	}
}
