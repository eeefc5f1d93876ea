// Stand-in for the AppsFlyer SDK for Unity (global AppsFlyerTrackerCallbacks): the object that receives the SDK's
// messages about install conversion data. The stand-in sends none, so it has nothing to receive.
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
