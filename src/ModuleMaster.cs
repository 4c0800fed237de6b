/*
 * Holds a static Instance set in Awake. It closes the out-of-game pop-up windows owned by several
 * other singletons in a single call.
 */
using UnityEngine;

public class ModuleMaster : MonoBehaviour {

	public static ModuleMaster Instance;
	public GameObject BackGroundButton;

	


	public string Cash;
	public string Coin;


	void Awake(){
		Instance = this;
	}

	/// <summary>
	/// Each singleton's Instance is dereferenced directly, so all of them must already exist.
	/// UI_OutGame's own Close_PopUp runs last.
	/// </summary>
	public void Close_Window()
	{
		Coupon.Instance.CouponInput_Pop.SetActive(false);
		Coupon.Instance.CouponReward_Display.SetActive(false);
		
		CashShop.Instance.CashShop_Window.SetActive(false);
		
		
		Review.Instance.Review_Window.SetActive(false);
		Review.Instance.Reward_Window.SetActive(false);
		
		FacebookLike.Instance.FaceBookLike_Window.SetActive(false);
		FacebookLike.Instance.Rewards_Window.SetActive(false);
		
		PlayerLevel.Instance.PopUpWindow.SetActive(false);
		
		Video.Instance.Video_Window.SetActive(false);

		UI_OutGame.Instance.Close_PopUp ();


	}

}
