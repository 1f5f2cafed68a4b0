namespace ViewJson.Schema
{
	/// <summary>
	/// status is a plain int left at 0 until set; no codes are listed here.
	/// </summary>
	public class InputSerialResultClientDummy {
		public int status;
	}
}
