/*
 * Starts the Unity Analytics SDK with its app ID on Start.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Norvitia;

public class NorvitiaUnityAnalytics : MonoBehaviour {
	
	void Start() {
		UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
	}
}
