namespace ViewJson.Schema
{
	/// <summary>
	/// is_read is null until set and has no fixed length; is_recieved starts false.
	/// </summary>
	public class TutorialRookie {
		public bool[] is_read;
		public bool is_recieved;
	}
}
