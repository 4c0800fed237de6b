/*
 * Opens Android's share sheet with plain text: an ACTION_SEND intent carrying the inspector-set
 * subject and body is wrapped in a chooser and started from Unity's current activity.
 */
using UnityEngine;

public class Share : MonoBehaviour
{
	public Share Instance;
	public GameObject Share_HUD;
	public string subject;
	public string body;

	private void Awake()
	{		
		Instance = this;	
	}

	public void Do_Share()
	{
		var intentClass = new AndroidJavaClass("android.content.Intent");
		var intentObject = new AndroidJavaObject("android.content.Intent");
		// Android's Intent setters return the intent itself, so each call is typed as returning an
		// AndroidJavaObject even though the result is ignored.
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), "Text Sharing ");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
			
		var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		// The chooser wraps the intent so the system shows its app picker under the title "Share
		// Via".
		var chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
		currentActivity.Call("startActivity", chooser);
	}
}
