/*
 * Kills any object tagged "Team A", "Team B" or "None" entering this trigger by zeroing its HP and
 * calling Dead_fromMonster.
 */
using UnityEngine;

public class DeadFloor : MonoBehaviour 
{
	
	void OnTriggerEnter(Collider other)
	{
        if(other.gameObject.CompareTag("Team A") || other.gameObject.CompareTag("Team B") || other.gameObject.CompareTag("None"))
        {
            other.gameObject.GetComponent<PlayerController_Z>().CurHP = 0;
            other.gameObject.GetComponent<PlayerController_Z>().Dead_fromMonster();
        }

    }

}
