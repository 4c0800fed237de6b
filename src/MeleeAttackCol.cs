/*
 * Keeps the player's melee TargetList in step with this trigger. Entering objects are added and
 * leaving ones removed, unless they share the player's tag and are not tagged None.
 */
using UnityEngine;
public class MeleeAttackCol : MonoBehaviour {

	public GameObject Player;

	void OnTriggerEnter (Collider other) {

		if (other.CompareTag (Player.tag) == false || other.CompareTag ("None")) {

			Player.GetComponent<PlayerController_Z>().TargetList.Add( other.gameObject);
		}
		
	}

	void OnTriggerExit (Collider other) {
		
		if (other.CompareTag (Player.tag) == false || other.CompareTag ("None")) {
			
			Player.GetComponent<PlayerController_Z>().TargetList.Remove( other.gameObject);

		}

	}

}
