using UnityEngine;

/// <summary>
/// Sits on a character model and receives its animation events.
/// </summary>
public class CharacterAssetPrefabs : MonoBehaviour {

	public bool isMonster;
	public bool isWeapon;
	public bool AttackIng;
	public bool ImpackReady;
	public bool AttackEnd_b;

	public void AttackStart(int value){
		AttackIng = true;
	}

	public void Impack(int value){
		ImpackReady = true;
	}

	public void AttackEnd(int value){
		AttackEnd_b = true;
		AttackIng = false;
	}
}
