/// <summary>
/// Log categories accepted by GarrirexLog.Log; only one channel is defined.
/// </summary>
public enum LogChannel
{
	Garrirex,
}
