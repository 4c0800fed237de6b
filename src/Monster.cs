/*
 * Drives a networked zombie that heads for a defended destination, chases and attacks players, and
 * dies when its hit points run out. A coroutine started in Start alternates every 0.1 s between
 * choosing a state, which only the room master does, and acting on that state, which every client
 * does. The state, hit points, destination and alive flag reach other clients through
 * OnPhotonSerializeView. Local hits go by RPC to the master client, which lowers CurHP. Changes of
 * Alive seen in Update hide or restore the model, and the outline and damage tint share one
 * MaterialPropertyBlock.
 */
using UnityEngine;
using System;
using System.Collections;
using Photon;
using System.Collections.Generic;

public class Monster : MonoBehaviour {
	/// <summary>
	/// dead is reached when CurHP is at or below zero. It then clears Alive, which starts the death
	/// coroutine.
	/// </summary>
	public enum MonsterState {idle,trace,attack,attack_des,dead};

	public bool Only_Tower;
	public int Step_OuLine;
	public bool OutLine_On_Before;

	public int Index;
	public PhotonView PV;

	public UnityEngine.AI.NavMeshAgent  nvAgent;
	MaterialPropertyBlock mpb;
	
	public GameObject CharacterPreFabs;
	public CharacterAssetPrefabs CharacterAssetPrefabs_Script;
	public GameObject Character_Model;
	public Animator Animator;
	public GameObject SponeFX;
	public GameObject BoxCollider;
	public GameObject HeadCollider;
	public GameObject RecommandCollider;

	
	public MonsterState monsterstate;
	
	public int CurHP;
	public int MaxHP;
	public int MaxHP_Set;
	public int DamagetoHuman;
	public int DamagetoTower;
	
	public Vector3 Destination;
	public bool Alive;
	public bool Alive_before;
	
	public bool Master;

	public bool infinityend;
	
	public Vector3 MonsterSponePosition;
	
	
	
	public GameObject Player_Ob;
	
	public Vector3 beforePosition;
	
	public bool OnDestinationAttack;
	
	
	public float DamageColorChangeTime;
	public bool CharacterColorDefault;
	
	public float HeadShotDefence_Rate;
	
	public bool AttackEnd_b;
	
	public float dist_des_show;
	
	
	void  Start () {
		
		
		
		// The model stays hidden until Alive changes to true and CheckAlive shows it.
		CharacterPreFabs.SetActive (false);

		// CheckOutLine compares the saved setting against this remembered value to notice a
		// change.
		OutLine_On_Before = ES2.Load<bool> ("OutLine_On");
		
		Photon_ini ();
		
		gameObject.tag = "Monster";
		
		
		Animator.SetBool ("Zombie_b", true);
		Animator.SetInteger ("WeaponType_int", 0);
		Animator.SetFloat ("Head_Horizontal_f", 0);
		Animator.SetFloat ("Body_Horizontal_f", 0);
		CharacterAssetPrefabs_Script = CharacterPreFabs.GetComponent<CharacterAssetPrefabs> ();
		
		
		// Created before the first Update, since the tint and outline methods write into it and
		// push it to the model's renderer.
		mpb = new MaterialPropertyBlock();
		

		StartCoroutine (Check_Master ());
	}
	
	
	void Update () {
		
		CheckLeaveTime ();	

		CheckAttackEnd ();
		
		CheckAlive ();

		CheckOutLine ();


		
		
		
	}
	
	void Photon_ini()
	{
		PV = GetComponent<PhotonView>();
		// With this setting, Photon sends the serialized fields unreliably and only when they
		// change.
		PV.synchronization = ViewSynchronization.UnreliableOnChange;
	}
	
	void CheckAlive()
	{
		// Alive_before follows Alive, so the death or respawn branch runs once per change, whether
		// Alive was set locally or received from the master.
		if (Alive != Alive_before) {
			
			Alive_before=Alive;
			
			if (!Alive) {
				
				StartCoroutine (AfterDead());
				
			} else {


				CharacterPreFabs.SetActive (true);
				BoxCollider.SetActive (true);
				HeadCollider.SetActive (true);
				RecommandCollider.SetActive (true);
				GetComponent<CharacterController> ().enabled = true;
			}
		}

	}

	/// <summary>
	/// Each loop takes about 0.2 s: wait, decide, wait, act. Actions therefore run 0.1 s after
	/// decisions. Setting infinityend ends the loop.
	/// </summary>
	public IEnumerator Check_Master() {

		while (!infinityend) {

			yield return new WaitForSeconds (0.1f);

			if (Room_Property.Instance.isMaster) {
				DO_MonsterAI ();
			} else {
				Master=false;
				Close_DO_MonsterAI ();
				
			}
			
			yield return new WaitForSeconds (0.1f);
			Summit_MonsterAI ();
		}

	}

	void Close_DO_MonsterAI()
	{
		// Master is cleared in the caller, so regaining master status reruns the setup in
		// DO_MonsterAI.
		nvAgent.enabled=false;
		
	}
	
	void DO_MonsterAI()
	{
		// The first cycle as master turns navigation on and starts from idle.
		if (!Master) {
			
			Master=true;
			nvAgent.enabled=true;
			
			monsterstate = MonsterState.idle;
			
		}
		
		
		if (Player_Ob != null) {

			float PlayerDistance=Vector3.Distance(Player_Ob.transform.position, transform.position);

			if(Player_Ob.GetComponent<PlayerController_Z>().Dead)
			{
				Player_Ob=null;
				monsterstate = MonsterState.idle;

			}
			else if(PlayerDistance <= DefenceMode.Instance.AttackDistance){

					// With Only_Tower set, a living player near or far leaves the state as it was,
					// so the monster keeps its earlier state, idle after setup.
					if (!Only_Tower) {
						monsterstate = MonsterState.attack;
					}


				
			}else {

				if (!Only_Tower) {
					monsterstate = MonsterState.trace;
				}




			}

		} else {
			
			monsterstate = MonsterState.idle;

		}
		
		
		// Later checks override earlier ones. Being within dist_des of the tower beats any
		// player-based state, and CurHP at or below zero beats everything. For example, with
		// AttackDistance and dist_des both 2, a monster 1 unit from both player and tower ends as
		// attack_des.
		float Tower_Distance = Vector3.Distance(DefenceMode.Instance.Destination.position, transform.position);
		dist_des_show = Vector3.Distance(DefenceMode.Instance.Destination.position, transform.position);
		if (Tower_Distance <= DefenceMode.Instance.dist_des) {
			
			monsterstate = MonsterState.attack_des;
			
		} 
		
		
		
		
		if (monsterstate != MonsterState.dead && CurHP <= 0) {
			monsterstate = MonsterState.dead;
			
			
		}
		
		
		
	}
	
	public void Summit_MonsterAI()
	{
		
		//State
		if (beforePosition == transform.position) {
			
			Animator.SetInteger ("Speed_int", 0);
			
		} else {
			
			Animator.SetInteger ("Speed_int", 1);
			beforePosition = transform.position;
			
		}
		
		
		switch(monsterstate)
		{
			
			
		case MonsterState.attack:
			if( Player_Ob != null)
			{
				
				
				// Shoot_b acts as a latch. Damage is dealt once while it is false, and it stays
				// true until CheckAttackEnd sees the prefab's AttackEnd_b or the state turns to
				// trace or idle, so each attack cycle hits once.
				if( !Animator.GetBool("Shoot_b"))
				{
					

					
					
					Animator.SetBool ("Shoot_b", true);
					Player_Ob.GetComponent<PlayerController_Z>().Damaged_fromMonster(transform, DamagetoHuman);
				}
				
				
				
				
			}
			else
			{
				monsterstate = MonsterState.idle;
			}
			
			break;
		case MonsterState.attack_des:
			
			if( !Animator.GetBool("Shoot_b"))
			{
				Animator.SetBool ("Shoot_b", true);
				DefenceMode.Instance.Damaged_fromMonster(DamagetoTower);
				gameObject.transform.LookAt(Destination);
			}
			
			
			break;
		case MonsterState.trace:
			Animator.SetBool ("Shoot_b", false);
			
			// Only the master sets navigation targets. Other clients run only the animation part,
			// using the state they received.
			if( Master)
			{



				
				if(Player_Ob != null && !Player_Ob.GetComponent<PlayerController_Z>().Dead)
				{
				Destination= Player_Ob.transform.position;
				nvAgent.destination=Destination;
				}else
				{

					Player_Ob=null;
					monsterstate = MonsterState.idle;

				
				}

				
				
			}	
			
			break;
		case MonsterState.idle:
			
			Animator.SetBool ("Shoot_b", false);
			if( Master)
			{
				
				// Idle monsters walk toward the defended destination rather than standing still.
				Destination= DefenceMode.Instance.Destination.position;
				nvAgent.destination=Destination;
			}	
			
			
			break;
		case MonsterState.dead:
			// Clearing Alive here lets CheckAlive start AfterDead on the next frame.
			Alive = false;
			
			break;
		}
		
	}
	
	
	
	
	/// <summary>
	/// The 2 s wait lets the death animation play before the colliders, controller and model are
	/// switched off. Death_b is then reset so a respawn starts clean.
	/// </summary>
	IEnumerator AfterDead()
	{
		
		Animator.SetBool ("Shoot_b", false);
		Alive = false;
		Animator.SetBool ("Death_b", true);
		
		
		Player_Ob = null;
		
		SoundManager.Instance.ZombieDead ();

		
		yield return new WaitForSeconds(2f);

		BoxCollider.SetActive (false);
		HeadCollider.SetActive (false);
		RecommandCollider.SetActive (false);
		GetComponent<CharacterController> ().enabled = false;
		CharacterPreFabs.SetActive (false);
		
		Animator.SetBool ("Death_b", false);
	}
	
	





	void CheckOutLine()
	{

		// Step_OuLine moves from 0 to 1 at room step 1, applying the plain outline. It moves from
		// 1 to 2 at room step 3, applying the outline from the saved setting. At 2, the outline is
		// reapplied while the saved setting differs from the value read in Start and the room step
		// is 3.
		if (Step_OuLine < 1) {
			
			if(PlayerController_Z.Instance.Step_InRoom == 1)
			{
				Make_Outline_Empty();
				Step_OuLine = 1;
			}

		} else if (Step_OuLine == 1) {
			
			if(PlayerController_Z.Instance.Step_InRoom == 3)
			{

				if(ES2.Load<bool>("OutLine_On"))
				{
					Make_Outline_Red();
				}else
				{
					Make_Outline_Empty();
				}

				Step_OuLine = 2;
			}

		} else {

			if(OutLine_On_Before != ES2.Load<bool> ("OutLine_On"))
			{

				if(PlayerController_Z.Instance.Step_InRoom == 3)
				{
					
					if(ES2.Load<bool>("OutLine_On"))
					{
						Make_Outline_Red();
					}else
					{
						Make_Outline_Empty();
					}

					
					Step_OuLine = 2;
				}

			}
		}
	}
	

	void Make_Outline_Empty()
	{
		
		
		// The base color matches the one CheckLeaveTime restores. The outline here is black at
		// width 0.002, while the red version uses 0.005.
		mpb.SetColor("_Color", new Color32(144,204,120,255) );
		mpb.SetColor("_OutlineColor", new Color32(0,0,0,255) );
		mpb.SetFloat("_Outline", 0.002f);
		
		Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
		
		
	}
	
	void Make_Outline_Red()
	{
		
		
		mpb.SetColor("_Color", new Color32(144,204,120,255) );
		mpb.SetColor("_OutlineColor", new Color32(255,0,0,255) );
		mpb.SetFloat("_Outline", 0.005f);
		
		Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
	}
	
	public void OnDamage(bool HeadShot, int AttackPower)
	{
		
		// Multipliers stack: ×4 in defence mode with a matching weapon type, then ×2 for a head
		// shot, so 10 becomes 10 × 4 × 2 = 80. The tint and hit text change locally before the
		// damage is sent.
		if (Room_Property.Instance.r_mode=="defence" && UserSingleton.Instance.WeaponType==DefenceMode.Instance.WeaponType) {
			AttackPower*=4;
			
		}
		
		if (HeadShot) {
			AttackPower*=2;
			
			CharacterColorDefault=false;
			mpb.SetColor("_Color", Color.red);
			UI_HUDCombat.Instance.Hit_Text_T.text="[FFE016]HIT";
			
			
			SoundManager.Instance.HeadShot.Stop();
			SoundManager.Instance.HeadShot.Play();
			
		}else
		{
			
			CharacterColorDefault=false;
			mpb.SetColor("_Color", Color.red);
			UI_HUDCombat.Instance.Hit_Text_T.text="[FF1A1A]HIT";
		}
		
		
		// Only the master client applies the damage. Other clients see the new CurHP through
		// serialization.
		PV.RPC ("SendDamaged", PhotonTargets.MasterClient, AttackPower);	
		
		
		Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
		
		// Starts the red-tint timer that CheckLeaveTime counts down to restore the base color.
		DamageColorChangeTime=PlayerController_Z.Instance.DamageColorChangeTime_Set;
	}
	
	
	[PunRPC]
	void SendDamaged(int damage)
	{
		// Negative values are dropped. CurHP may go below zero, which DO_MonsterAI turns into the
		// dead state.
		if (damage < 0) {
			return;
		}
		CurHP = CurHP - damage;
	}
	
	public void Impack(int value)
	{
		
		
		
	}
	
	public void AttackEnd(int value)
	{
		
		
	}
	
	public void AttackStart(int value)
	{
		
		
	}
	
	void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info)
	{
		// Values must be read in the same order and types as written. monsterstate travels as the
		// enum and is cast back.
		if (Stream.isWriting) {
			
			Stream.SendNext (monsterstate);
			Stream.SendNext (CurHP);
			Stream.SendNext (Destination);
			Stream.SendNext (Alive);
			
		} else {
			
			monsterstate = (MonsterState)Stream.ReceiveNext ();
			CurHP = (int)Stream.ReceiveNext ();
			Destination = (Vector3)Stream.ReceiveNext ();
			Alive = (bool)Stream.ReceiveNext ();
		}	
	}
	
	
	
	void CheckLeaveTime()
	{
		// Runs every frame, so the tint is restored once the timer set by OnDamage drops below
		// zero.
		DamageColorChangeTime-=Time.deltaTime;
		
		if (DamageColorChangeTime < 0f && CharacterColorDefault==false) {
			
			CharacterColorDefault=true;
			mpb.SetColor("_Color", new Color32(144,204,120,255) );
			Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
			
		}
		
		
	}


	void CheckAttackEnd()
	{

		// Consuming the prefab's flag lets one signal end exactly one attack and frees Shoot_b for
		// the next hit.
		if (CharacterAssetPrefabs_Script.AttackEnd_b) {
			CharacterAssetPrefabs_Script.AttackEnd_b=false;
			Animator.SetBool ("Shoot_b", false);

		}

	}
}
