using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;

public class UnityAnalyticsIntegration
{
	public static bool		debug						= false;
	
	public UnityAnalyticsIntegration()
	{
	}
	
	public static UnityAnalyticsIntegration sInst = null;
	
	public static void Init()
	{
		if (sInst == null)
		{
			sInst = new UnityAnalyticsIntegration();
			
			#if UNITY_IOS
			UnityAnalytics.StartSDK("YOUR_IOS_ANALYTICS_PROJECT_ID");
			#elif UNITY_ANDROID
				#if AMAZON
					UnityAnalytics.StartSDK("YOUR_AMAZON_ANALYTICS_PROJECT_ID");
				#else
				UnityAnalytics.StartSDK("YOUR_ANDROID_ANALYTICS_PROJECT_ID");
				#endif // AMAZON
			#else
			UnityAnalytics.StartSDK("YOUR_ANDROID_ANALYTICS_PROJECT_ID");
			#endif
		}
	}
	
	public static void Track(string eventName, Dictionary<string, object> eventData)
	{
		if (eventData == null)
		{
			eventData = new Dictionary<string, object>();
		}
		
		if (Application.isEditor && debug)
		{
			string paramsStr = string.Empty;
			string delimiter = string.Empty;
			if (eventData == null)
			{
				paramsStr = "none";
			}
			else
			{
				foreach (string name in eventData.Keys)
				{
					paramsStr += delimiter + name + "=" + eventData[name].ToString();
					delimiter = ", ";
				}
			}
			Debug.Log("Tracked: " + eventName + " (" + paramsStr + ")");
		}
		UnityAnalytics.CustomEvent(eventName, eventData);
	}
}
