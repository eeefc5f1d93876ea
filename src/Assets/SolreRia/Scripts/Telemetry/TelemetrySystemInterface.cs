/*
 * Base type for telemetry back ends; each subclass implements SendEvents to forward collected
 * events.
 */
using UnityEngine;

public abstract class TelemetrySystemInterface
{
	public abstract void SendEvents();
}
