/*
 * Tracks every pickup in the stage in parallel arrays sharing one stage-wide index: object,
 * position, active flag, respawn delay, elapsed time, type and reward. The master fills them with
 * Ini_StageObject_Master, randomising positions and experience rewards; other clients receive them
 * through Send_StageObject, which rebuilds the object list and applies the values. Pickups are
 * hidden and shown on all clients by RPC, and Update counts time on hidden ones until their delay
 * passes. It also scatters experience pickups where a player dies and switches maps and object
 * layout by room mode.
 */
using UnityEngine;

public class StageObjectManager : MonoBehaviour
{
	public int PlayerDeadEXP_RandomRange;
	public int EXPObject_RandomRange;

	public PhotonView PV;
	public static StageObjectManager Instance;
	/// <summary>
	/// The arrays are indexed together, so each needs one slot per pickup child under the five
	/// parents.
	/// </summary>
	public GameObject[] StageObject_Ob;	public Vector3[] StageObject_Vector3;
	public bool[] StageObject_B;
	public float[] ResponLeaveTime_Set;
	public float[] ResponLeaveTime;
	public int[] Type; 
	public int[] RewardValue;
	public GameObject EXP_Parent;
	public GameObject Potion_Parent;
	public GameObject Gold_Parent;
	public GameObject Weapon_Parent;
	public GameObject PlayerDeadEXP_Parent;
	public Vector2[] PlayerDeadEXP_ChildPosition;
	public GameObject ObjectPosition;

	/// <summary>
	/// Scratch reference reused by Add_StageObjectInArray_Master for the object being set up.
	/// </summary>
	private StageObject StageObject;

	public Transform StartPoint_Defence;
	public Transform StartPoint_Defence_Aim;
	public Transform StartPoint_TeamBattle_Team_A;
	public Transform StartPoint_TeamBattle_Team_A_Aim;
	public Transform StartPoint_TeamBattle_Team_B;
	public Transform StartPoint_TeamBattle_Team_B_Aim;
	public Transform StartPoint_Zombie;
	public Transform StartPoint_Zombie_Aim;
    public Transform StartPoint_ZombieIO;
    public Transform StartPoint_ZombieIO_Aim;
	public GameObject Defence_Map;
	public GameObject TeamBattle_Map;
	public GameObject Zombie_Map;
    public GameObject ZombieIO_Map;

	void Awake()
	{
		PV = GetComponent<PhotonView>();		
		Instance = this;		
	}

	void Update()
	{
		CheckTime_StageObject();		
	}

	public void Be_True_StageObject(int index)
	{
		PV.RPC ("Be_True_StageObject_RPC", PhotonTargets.All,index);
	}

	public void Be_False_StageObject(int index)
	{
		PV.RPC ("Be_False_StageObject_RPC", PhotonTargets.All,index);
	}

	public void ini_StageObject()
	{
		// Numbers children in a fixed order, EXP, Potion, Gold, Weapon, then PlayerDeadEXP,
		// continuing one index across parents; with 3 EXP and 2 Potion children the potions get 3
		// and 4. Ini_StageObject_Master uses the same order, so indexes agree between clients.
		int index = 0;

		for (int i = 0; i < EXP_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray(EXP_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

		for (int i = 0; i < Potion_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray(Potion_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

		for (int i = 0; i < Gold_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray(Gold_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

		for (int i = 0; i < Weapon_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray(Weapon_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

		for (int i = 0; i < PlayerDeadEXP_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray(PlayerDeadEXP_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

	}

	public void Add_StageObjectInArray(GameObject AddOB, int Index)
	{
		StageObject_Ob [Index] = AddOB;
		// The pickup stores its own index so OnTriggerEnter can report which one was taken.
		StageObject_Ob [Index].GetComponent<StageObject> ().Index = Index;
	}

	public void Ini_StageObject_Master()
	{
		// Moves the objects already stored in StageObject_Ob, so ini_StageObject must have filled
		// them in the same order first.
		int index = 0;
		
		for (int i = 0; i < EXP_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray_Master(EXP_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}
		
		for (int i = 0; i < Potion_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray_Master(Potion_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}
		
		for (int i = 0; i < Gold_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray_Master(Gold_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

		for (int i = 0; i < Weapon_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray_Master(Weapon_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}

		for (int i = 0; i < PlayerDeadEXP_Parent.transform.childCount; i++) {
			
			Add_StageObjectInArray_Master(PlayerDeadEXP_Parent.transform.GetChild(i).gameObject, index);
			index ++;
		}
	}

	public void Add_StageObjectInArray_Master(GameObject AddOB, int Index)
	{
		//Vector3
		StageObject = AddOB.GetComponent<StageObject>();
		// Int bounds exclude the maximum, so with a range of 5 each axis gets a whole number from
		// -5 to 4.
		int RandomX = Random.RandomRange (-EXPObject_RandomRange, EXPObject_RandomRange);
		int RandomZ = Random.RandomRange (-EXPObject_RandomRange, EXPObject_RandomRange);

		StageObject_Ob [Index].transform.localPosition = new Vector3(RandomX, 0, RandomZ);
		StageObject_Vector3 [Index] = new Vector3(RandomX, 0, RandomZ);

		//responTime
		ResponLeaveTime_Set [Index] = StageObject.ResponTime_Set;

		// Every pickup starts visible with no elapsed respawn time.
		StageObject_B [Index] = true;

		ResponLeaveTime[Index] = 0;

		//Type
		Type[Index] = StageObject.Type;

		if (StageObject.Type == 1) 
		{
			// An experience pickup left at 0 in the inspector gets a random reward from 0 to 29
			// and is raised to height 2; a non-zero inspector value is kept.
			if(StageObject.RewardValue == 0)
			{
				StageObject.RewardValue = Random.RandomRange(0, 30);
				StageObject_Ob [Index].transform.localPosition = new Vector3(RandomX, 2, RandomZ);
			}
		}

		//Value
		RewardValue [Index] = StageObject.RewardValue;
	}

	public void Set_StageObject()
	{
		// Applies the stored arrays to the objects; the loop stops at the first empty slot,
		// leaving later ones untouched.
		for (int i = 0, Cnt = StageObject_B.Length; i < Cnt; i++) 
		{
			if(StageObject_Ob[i] == null)
			{
				return;
			}

			StageObject Stobject = StageObject_Ob[i].GetComponent<StageObject>();
			StageObject_Ob [i].transform.localPosition = StageObject_Vector3[i];

			Stobject.Type = Type[i];
			Stobject.RewardValue = RewardValue [i];

			if(StageObject_B[i])
			{
				StageObject_Ob[i].SetActive(true);
			}
			else if(!StageObject_B[i])
			{
				StageObject_Ob[i].SetActive(false);
			}
		}

		
	}

	private bool IsStageObjectIndex(int index)
	{
		// Rejects indexes outside the arrays the two RPC handlers touch, so an out-of-range index
		// is ignored rather than thrown.
		return index >= 0 && index < StageObject_Ob.Length && index < StageObject_B.Length && index < ResponLeaveTime.Length;
	}

	[PunRPC]
	void Be_False_StageObject_RPC(int index)
	{
		if (!IsStageObjectIndex(index))
		{
			return;
		}

		StageObject_Ob [index].SetActive (false);
		StageObject_B [index] = false;
	}

	[PunRPC]
	void Be_True_StageObject_RPC(int index)
	{
		if (!IsStageObjectIndex(index))
		{
			return;
		}

		StageObject_Ob [index].SetActive (true);
		StageObject_B [index] = true;
		ResponLeaveTime [index] = 0;
	}

	void CheckTime_StageObject()
	{
		// Nothing runs until the object list has been built; an empty first slot means no list
		// yet.
		if (StageObject_Ob [0] == null) {
						return;
				}

		for (int i = 0, Cnt = StageObject_B.Length; i < Cnt; i++) 
		{
			if (StageObject_Ob [i] == null) {
				return;
				}
			if(StageObject_B[i] == false)                                  
			{
				// Time is counted only for hidden pickups; once it passes the set delay a show RPC
				// goes to all clients, and that RPC resets the counter.
				ResponLeaveTime[i] += Time.deltaTime;

				if(ResponLeaveTime_Set[i]  < ResponLeaveTime[i])
				{
					Be_True_StageObject(i);
				}
			}
		}
	}

	[PunRPC]
	void Send_StageObject(Vector3[] _StageObject_Vector3, bool[] _StageObject_B, float[] _ResponLeaveTime_Set, float[] _ResponLeaveTime, int[] _Type, int[] _RewardValue) 
	{		
		// The local array length sets how many entries are copied; the payload is dropped if any
		// incoming or local array is missing or shorter.
		int Count = StageObject_B.Length;

		if (_StageObject_Vector3 == null || _StageObject_Vector3.Length < Count
			|| _StageObject_B == null || _StageObject_B.Length < Count
			|| _ResponLeaveTime_Set == null || _ResponLeaveTime_Set.Length < Count
			|| _ResponLeaveTime == null || _ResponLeaveTime.Length < Count
			|| _Type == null || _Type.Length < Count
			|| _RewardValue == null || _RewardValue.Length < Count
			|| StageObject_Vector3.Length < Count || ResponLeaveTime_Set.Length < Count
			|| ResponLeaveTime.Length < Count || Type.Length < Count || RewardValue.Length < Count)
		{
			return;
		}

		for (int i = 0; i < Count; i++) 
		{
			StageObject_Vector3[i] = _StageObject_Vector3[i];
			StageObject_B[i] = _StageObject_B[i];
			ResponLeaveTime_Set[i] = _ResponLeaveTime_Set[i];
			ResponLeaveTime[i] = _ResponLeaveTime[i];
			Type[i] = _Type[i];
			RewardValue[i] = _RewardValue[i];
		}
		
		// The object list is rebuilt before Set_StageObject because that method reads
		// StageObject_Ob.
		ini_StageObject();
		Set_StageObject ();
	}
	
	public void EXP_PlayerDead(Vector3 DeadPosition)
	{
		for (int i = 0; i < PlayerDeadEXP_Parent.transform.childCount; i++)
		{
			// Offsets are picked once here and sent, so every client places the dropped experience
			// at the same spots; PlayerDeadEXP_ChildPosition needs one entry per child.
			int RandomX = Random.RandomRange (-PlayerDeadEXP_RandomRange, PlayerDeadEXP_RandomRange);
			int RandomZ = Random.RandomRange (-PlayerDeadEXP_RandomRange, PlayerDeadEXP_RandomRange);
			
			PlayerDeadEXP_ChildPosition[i] = new Vector2 (RandomX, RandomZ);
		}
		
		PV.RPC ("EXP_PlayerDead_RPC", PhotonTargets.All, DeadPosition, PlayerDeadEXP_ChildPosition);
	}

	[PunRPC]
	public void EXP_PlayerDead_RPC(Vector3 DeadPosition, Vector2[] _PlayerDeadEXP_ChildPosition)
	{
		if (_PlayerDeadEXP_ChildPosition == null)
		{
			return;
		}

		PlayerDeadEXP_Parent.transform.position = DeadPosition;

		for (int i = 0; i < PlayerDeadEXP_Parent.transform.childCount && i < _PlayerDeadEXP_ChildPosition.Length; i++) {

			// The parent moves to the death point and each child sits at its offset, with the
			// Vector2's y used as z and height fixed at 2.
			PlayerDeadEXP_Parent.transform.GetChild(i).gameObject.transform.localPosition = new Vector3 (_PlayerDeadEXP_ChildPosition [i].x, 2, _PlayerDeadEXP_ChildPosition [i].y);
		}
	}

	public void Open_StageObject()
	{
		// Only "zombieio" shows ObjectPosition; the other three modes hide it, and any other mode
		// leaves it as it is.
		if (Room_Property.Instance.r_mode == "defence") {
			ObjectPosition.SetActive (false);
			} else if (Room_Property.Instance.r_mode == "teambattle") {
			ObjectPosition.SetActive (false);
			} else if (Room_Property.Instance.r_mode == "zombie") {
			ObjectPosition.SetActive (false);
        }else if(Room_Property.Instance.r_mode == "zombieio"){
            ObjectPosition.SetActive(true);
        }
	}

	public void Set_Map(string value)
	{
		// Each known mode turns on its own map and turns off the other three; an unknown value
		// changes nothing.
		if (value == "defence") {
			Defence_Map.SetActive(true);
			TeamBattle_Map.SetActive(false);
			Zombie_Map.SetActive(false);
            ZombieIO_Map.SetActive(false);
		} else if (value == "teambattle") {
			Defence_Map.SetActive(false);
			TeamBattle_Map.SetActive(true);
			Zombie_Map.SetActive(false);
            ZombieIO_Map.SetActive(false);
		} else if (value == "zombie") {
			Defence_Map.SetActive(false);
			TeamBattle_Map.SetActive(false);
			Zombie_Map.SetActive(true);
            ZombieIO_Map.SetActive(false);
        }else if(value == "zombieio"){
            Defence_Map.SetActive(false);
            TeamBattle_Map.SetActive(false);
            Zombie_Map.SetActive(false);
            ZombieIO_Map.SetActive(true);
        }
	}
}
