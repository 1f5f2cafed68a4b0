// Stand-in for the Everyplay gameplay-recording wrapper EveryplayService (not the real SDK): nothing is recorded, so there is
// never a recording to share.
using UnityEngine;

public class EveryplayService : MonoBehaviour
{
	public void Init() {}
	public void StartRecording() {}
	public void StopRecording() {}
	public bool isShareGamePlay() { return false; }
	public void ShowSharingModal() {}
}
