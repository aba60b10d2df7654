/*
 * Shares a fixed subject and plain-text body through an Android ACTION_SEND intent built via
 * Unity's JNI wrappers. It then starts the intent from Unity's current activity.
 */
using UnityEngine;


public class ShareGame : MonoBehaviour {

	static string subject = "Water Hunt";

	static string body =
		"PLAY THIS AWESOME GAME. GET IT ON THE PLAYSTORE AT LINK : " +
		"http://play.google.com/store/apps/details?id=com.galvovia.waterhunt";
	
	public static void shareText()
	{
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		// Android's Intent setters return the intent itself, so each call is typed as returning an
		// AndroidJavaObject.
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
		
		// The intent needs an Activity to launch it; UnityPlayer exposes the running one as a
		// static field.
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}
}
