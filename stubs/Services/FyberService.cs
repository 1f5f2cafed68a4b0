// Stand-in for the Fyber rewarded-video wrapper FyberService (not the real SDK): no ad is ever available (load status FAILURE),
// so a video is never shown and never closes successfully (IsClosed true, IsClosedSuccess false).
using UnityEngine;
using AdvertiseService.Interface;

public class FyberService : MonoBehaviour
{
	public void Init() {}
	public void SetPlayerID(string id) {}
	public void LoadRewardedVideo() {}
	public LoadStatus HasLoadedRewardedVideo(ADType type) { return LoadStatus.FAILURE; }
	public void ShowRewardedVideo(ADType type) { HostLoop.Print("[advertise] no video ad available"); }
	public bool IsClosed() { return true; }
	public bool IsClosedSuccess() { return false; }
}
