/*
 * Sets the linked Monster's Player_Ob to the first team-tagged or None-tagged object entering this
 * trigger. Colliders named HeadCollider or BodyCollider are skipped, and leaving the trigger
 * changes nothing.
 */
using UnityEngine;
using Photon;

public class NPC_Recognition : MonoBehaviour {

	public GameObject NPC;
	void OnTriggerEnter (Collider other) {

		if (other.tag == "Team A" || other.tag == "Team B" || other.tag == "None") {

			if(NPC.GetComponent<Monster>().Player_Ob == null && other.gameObject.name != "HeadCollider" && other.gameObject.name != "BodyCollider")
			{
				NPC.GetComponent<Monster>().Player_Ob = other.gameObject;
			}

		}

	}

	void OnTriggerExit (Collider other) {
	}

}
