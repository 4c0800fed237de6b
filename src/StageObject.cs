/*
 * A rotating pickup that, when the local player's own networked object touches it, hides itself on
 * every client through StageObjectManager and applies its reward by Type: 1 experience, 2 full
 * heal, 3 gold, 4 weapon.
 */
using UnityEngine;

public class StageObject : MonoBehaviour
{
	public int Index;
	public int Type;
	public int RewardValue;
	public float ResponTime_Set;

	void Update()
	{
		// Spins 100 degrees per second about Y, independent of frame rate.
		transform.Rotate(0, (Time.deltaTime * 100), 0);
	}

	public void OnTriggerEnter (Collider other)
	{
		PhotonView whoseObj = other.GetComponent<PhotonView>();

		// Only the owner of the touching object handles the pickup; other clients just receive the
		// hide RPC.
		if ((whoseObj != null) && whoseObj.isMine)
		{
			StageObjectManager.Instance.Be_False_StageObject(Index);
				
			if(Type == 1)
			{
				int P_EXP = (int)PhotonNetwork.player.CustomProperties["p_exp"];
				int Set_EXP = P_EXP + StageObjectManager.Instance.RewardValue[Index];

				// Experience is clamped to at least 1; 5 plus a reward of -10 gives 1.
				if(Set_EXP < 1)
				{
					Set_EXP = 1;
				}

				other.GetComponent<PlayerController_Z>().CheckLevelUP(Set_EXP);
				other.GetComponent<PlayerController_Z>().Set_PlayerValue_Int("p_exp", P_EXP, Set_EXP);
			}
			else if(Type == 2)
			{
				other.GetComponent<PlayerController_Z>().CurHP = other.GetComponent<PlayerController_Z>().MaxHP;
			}
			else if(Type == 3)
			{
				other.GetComponent<PlayerController_Z>().GetGold = other.GetComponent<PlayerController_Z>().GetGold + StageObjectManager.Instance.RewardValue[Index];
			}
			else if(Type == 4)
			{
				other.GetComponent<PlayerController_Z>().CurWeapon = RewardValue;
			}
		}
	}
}
