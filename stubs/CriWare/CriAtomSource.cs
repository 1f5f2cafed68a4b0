// Stand-in for CRI ADX2's CriAtomSource (not the real SDK): no audio; Play prints "[sound] play <cueSheet>/<cueName>",
// and the cue counts as playing (time in ms since Play) until Stop; a one-shot sound effect (an SE cue that is not one
// of the game's loops: _SKID_, _ENGINE_, LOOP) has no length here and ends one second after Play.
using UnityEngine;

public class CriAtomSource : MonoBehaviour
{
	public enum Status { Stop, Prep, Playing }

	public string cueName;
	public string cueSheet;
	public float volume = 1f;
	public float pitch;
	Status played;
	public Status status { get { return played == Status.Playing && oneShot && Time.time - playStart >= 1f ? Status.Stop : played; } private set { played = value; } }
	bool oneShot { get { return cueName != null && cueName.StartsWith("SE") && !System.Text.RegularExpressions.Regex.IsMatch(cueName, "_SKID_|_ENGINE_|LOOP"); } }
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
