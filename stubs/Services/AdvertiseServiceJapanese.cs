// Stand-in for the ad-tracking SDK wrapper AdvertiseServiceJapanese (not the real SDK): sends nothing; each event is printed.
using UnityEngine;

public class AdvertiseServiceJapanese : MonoBehaviour, IAdvertiseService
{
	public void Initialize() {}
	public void SendFinishTutorial() { HostLoop.Print("[advertise] finish tutorial (not sent)"); }
	public void SentPayment(string item_name, int item_num, string item_price_currency, double item_price, int buy_jpy) { HostLoop.Print("[advertise] payment (not sent)"); }
	public void SendLogin() { HostLoop.Print("[advertise] login (not sent)"); }
	public void SendShareSocialNetwork() { HostLoop.Print("[advertise] share (not sent)"); }
}
