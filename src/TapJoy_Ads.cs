/*
 * Sets up three Tapjoy placements, two videos and an offer wall, and requests their content on
 * demand; content is shown later from the OnContentReady callback, not by the Open methods.
 * Failures and states are written as text into UI_HUDCombat's DisPlayData labels.
 */
using UnityEngine;
using TapjoyUnity;

public class TapJoy_Ads : MonoBehaviour {
	public static TapJoy_Ads Instance;
	private string Video_Skip_Name, Video_NonSkip_Name, OfferWall_Name;

	private string Video_Skip_Android = "Video_Skip_Android";
	private string Video_NonSkip_Android = "Video_NonSkip_Android";
	private string OfferWall_Android = "OfferWall_Android";

	private string Video_Skip_IOS = "Video_Skip_IOS";
	private string Video_NonSkip_IOS = "Video_NonSkip_IOS";
	private string OfferWall_IOS = "OfferWall_IOS";

	public TJPlacement Video_Skip;
	public TJPlacement Video_NonSkip;
	public TJPlacement OfferWall;

	void Awake()
	{
		Instance = this;		
	}

	void Start(){
		Prepare_Tapjoy();
    }

	public void Prepare_Tapjoy() 
	{
		
		// The Android placement names are used regardless of platform.
		Video_Skip_Name = Video_Skip_Android; Video_NonSkip_Name = Video_NonSkip_Android; OfferWall_Name = OfferWall_Android;
		
		Video_Skip = TJPlacement.CreatePlacement (Video_Skip_Name);
		Video_NonSkip = TJPlacement.CreatePlacement (Video_NonSkip_Name);
		OfferWall = TJPlacement.CreatePlacement (OfferWall_Name);


		// Placements are created before connecting, and Connect is skipped when a session already
		// exists.
		if (!Tapjoy.IsConnected) {
						Tapjoy.Connect ();
			}
	}

	public void Open_Video_Skip(){

		// A saved "NoAds" key blocks only the skippable video; the other two Open methods do not
		// check it.
		if(ES2.Exists("NoAds"))
		{
			return;
		}

		if (Tapjoy.IsConnected) 
		{                            
			Video_Skip.RequestContent();
		} else {
			UI_HUDCombat.Instance.DisPlayData[0].text = "!Tapjoy.IsConnected";
		}

		// This check runs straight after the request and only writes a status label; showing
		// content is left to HandlePlacementContentReady.
		if(Video_Skip.IsContentReady())
		{}
		else
		{
			UI_HUDCombat.Instance.DisPlayData[0].text = "!Video_Skip.IsContentReady";
		}
	}	

	public void Open_Video_NonSkip(){

		if (Tapjoy.IsConnected) 
		{                            
			Video_NonSkip.RequestContent();
		} else {
			UI_HUDCombat.Instance.DisPlayData[0].text = "!Tapjoy.IsConnected";
		}

		if(Video_NonSkip.IsContentReady())
		{}
		else
		{
			UI_HUDCombat.Instance.DisPlayData[0].text = "!Video_NonSkip.IsContentReady";
        }
	}

	public void Open_OfferWall(){
		if (Tapjoy.IsConnected) 
		{
            OfferWall.RequestContent();
		} else {
			UI_HUDCombat.Instance.DisPlayData[0].text = "!Tapjoy.IsConnected";
		}

		if(OfferWall.IsContentReady())
		{}
		else
		{
			UI_HUDCombat.Instance.DisPlayData[0].text = "!OfferWall.IsContentReady";
		}
	}

	public void HandlePlacementRequestFailure (TJPlacement placement, string error) {
		
	    UI_HUDCombat.Instance.DisPlayData[0].text = "!placement.IsContentAvailable";
    }

	public void HandlePlacementContentReady (TJPlacement placement) {

		// Writes the placement's name to label 2 and shows the content only if it is still
		// available, so DisPlayData needs at least three labels.
		UI_HUDCombat.Instance.DisPlayData[2].text = placement.GetName();
		
		if (placement.IsContentAvailable()) {
			
			placement.ShowContent ();
		}else{
			UI_HUDCombat.Instance.DisPlayData[0].text = "!HandlePlacementContentReady";
		}
	}

	private void OnEnable () {
		// Handlers attach to the static events each time the component is enabled.
		TJPlacement.OnRequestFailure  += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
	}	
}
