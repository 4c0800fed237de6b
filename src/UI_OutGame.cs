using UnityEngine;
using System.Collections;

/// <summary>
/// The out-of-game interface: the intro screen, the server log, the gold display, the pop-up backdrop
/// and the weapon inventory.
/// </summary>
public class UI_OutGame : MonoBehaviour {

	public static UI_OutGame Instance;

	public UILabel ServerLog;
	public GameObject Intro_Ob;
	public bool JoinRoom;
	public GameObject BackGroundButton_Popup;

	public UILabel Gold_T;

	public GameObject WeaponInven_PopUp;
	public WeaponInven_Icon[] WeaponInven_Icon;
	public UISprite WeaponInfo_Image;
	public UILabel WeaponInfo_Type_T;
	public UILabel WeaponInfo_Ammo_T;
	public UILabel WeaponInfo_Accuracy_T;
	public UILabel WeaponInfo_Weight_T;
	public UILabel WeaponInfo_Power_T;

	void Awake(){
		Instance = this;
	}

	void Start(){
		Status_Ini();
	}

	/// <summary>
	/// Shows the intro until a room is joined, then hides it.
	/// </summary>
	public IEnumerator Intro(){
		Intro_Ob.SetActive(true);
		while(!JoinRoom){
			yield return null;
		}
		Intro_Ob.SetActive(false);
	}

	public void Close_PopUp(){
		BackGroundButton_Popup.SetActive(false);
		WeaponInven_PopUp.SetActive(false);
	}

	public void Status_Ini(){
		Gold_T.text = string.Format("{0}", ES2.Load<int>(ModuleMaster.Instance.Coin));
	}

	public void SelectFalseWeaponInven(){
		for(int i = 0; i < WeaponInven_Icon.Length; i++){
			WeaponInven_Icon[i].Select.SetActive(false);
		}
	}

	public void DisPlayWeaponInfo(int index){
		WeaponInfo_Image.spriteName = "Weapon_" + string.Format("{0}", index);
		WeaponInfo_Type_T.text = (string)UserSingleton.Instance.Weapon[index]["Type"];
		WeaponInfo_Ammo_T.text = string.Format("{0}", UserSingleton.Instance.Weapon[index]["Ammo"]);
		WeaponInfo_Accuracy_T.text = string.Format("{0}", UserSingleton.Instance.Weapon[index]["Accuracy"]);
		WeaponInfo_Weight_T.text = string.Format("{0}", UserSingleton.Instance.Weapon[index]["Weight"]);
		WeaponInfo_Power_T.text = string.Format("{0}", UserSingleton.Instance.Weapon[index]["Distance_A"]);
	}

	/// <summary>
	/// An owned weapon goes into the slot its Type names, as Weapon_Ini maps them; an unowned one shows
	/// its icon's lock.
	/// </summary>
	public void Check_WeaponOwn(int index){
		bool own = ES2.Load<bool>("Weapon_Own_" + index);
		for(int i = 0; i < WeaponInven_Icon.Length; i++){
			if(WeaponInven_Icon[i].WeaponIndex == index){
				WeaponInven_Icon[i].Lock.SetActive(!own);
			}
		}
		if(!own){
			return;
		}
		string type = (string)UserSingleton.Instance.Weapon[index]["Type"];
		if(type == "Main"){
			ES2.Save(index, "Equip_1");
		} else if(type == "Secondary"){
			ES2.Save(index, "Equip_2");
		} else if(type == "Sniper"){
			ES2.Save(index, "Equip_3");
		} else if(type == "Melee"){
			ES2.Save(index, "Equip_4");
		}
	}
}
