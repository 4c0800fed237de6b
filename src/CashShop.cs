/*
 * Exposes the shop window and HUD through a static instance.
 */
using UnityEngine;

public class CashShop : MonoBehaviour {

	public static CashShop Instance;
	public GameObject CashShop_Window;
	public GameObject CashShop_HUD;

	void Awake(){
		Instance = this;
	}
}
