// Stand-in for CRI ADX2's CriAtomSource (not the real SDK): no audio; Play prints "[sound] play <cueSheet>/<cueName>",
// and the cue counts as playing (time in ms since Play) until Stop.
using UnityEngine;

public class CriAtomSource : MonoBehaviour
{
	public enum Status { Stop, Prep, Playing }

	public string cueName;
	public string cueSheet;
	public float volume = 1f;
	public float pitch;
	public Status status { get; private set; }
	float playStart;

	public long time { get { return status == Status.Playing ? (long)((Time.time - playStart) * 1000f) : 0; } }

	public void Play()
	{
		status = Status.Playing;
		playStart = Time.time;
		HostLoop.Print("[sound] play " + cueSheet + "/" + cueName);
	}

	public void Stop() { status = Status.Stop; }
}
