/// <summary>
/// Turns a bool into the lowercase JSON literal text, true or false.
/// </summary>
internal static class BooleanExtention
{
	public static string ToJsonString(this bool boolean)
	{
		return boolean ? "true" : "false";
	}
}
