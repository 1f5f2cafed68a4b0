// Stand-ins for SDK wrappers that src only creates or declares (not the real SDKs): AppLovin, AdColony and ad mediation
// (field types only), SmartBeat crash reporting and Android package info (added, no member used). They do nothing.
using UnityEngine;

public class AppLovinService : MonoBehaviour {}
public class AdColonyService : MonoBehaviour {}
public class MediationService : MonoBehaviour {}
public class SmartBeatService : MonoBehaviour {}
public class PackageInfomationService : MonoBehaviour {}
