using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A coroutine sets the state every 0.2 s. Update applies gravity every frame and restores the
/// damage tint.
/// </summary>
public class Zombie_NPC_DefeceMode : MonoBehaviour {

    public int Index;


    public Transform MonsterSponePosition;
    public float TraceDist;
    public float AttackDist;
    public bool isDead;
    //커스텀 타입의 변수형식
    public enum MonsterState { idle, trace, attack, move, die }; // 열거형식 enum
    public MonsterState monsterstate = MonsterState.idle;
    //네비게이션을 사용하기위한 변수 (목적지 추적용 네비게이션 인스턴스)
    public GameObject Player_Ob;
    public NavMeshAgent nvAgent;
    //몬스터의 캐릭터(Model) 정보
    public GameObject CharacterPreFabs; // 캐릭터 프리팹
    public GameObject RootPreFabs; // 루트 프리팹
    public GameObject Character_Model;
    public Animator Animator; // 캐릭터애니메이터
    public CharacterController Controller; // 캐릭터 컨트롤러
    public GameObject HeadCollider;
    public GameObject BodyCollider;
    public GameObject RecongnintionCollider;
    public float Gravity;


    //몬스터의 스텟
    public int CurHP; //현재 체력
    public int MaxHP; // 최대 체력
    public int AttackPower; // 데미지

    public bool CharacterColorDefault;
    private MaterialPropertyBlock mpb;
    public float DamageColorChangeTime;
    public float DamageColorChangeTime_Set;

    
    public Vector3 ForceVector = new Vector3(0, 0, 0);
    



	void Start () {

        mpb = new MaterialPropertyBlock();
        //코루틴을 통해 체크 함수를 실행하고 몬스터의 상태를 체크함.
        StartCoroutine("CheckMonsterState");
	}
	
	void Update () {
                // Move takes a displacement, so each frame moves the zombie down by Gravity units.
                ForceVector.y = -Gravity;
         CheckLeaveTime();
         Controller.Move (ForceVector); 
	}
    // 몬스터 상태 체크 함수
    IEnumerator CheckMonsterState() 
    {
        // Once isDead is set the loop ends, and the zombie stops attacking and tracing.
        while (!isDead) // 루프를 사용하므로 몬스터가 죽는경우 함수종료
        {
            yield return new WaitForSeconds(0.2f); // 0.2초 마다 몬스터의 상태 체크 // 한번 실행후 0.2초 대기 후 다시실행 됨

            // With no Player_Ob, the previous state is kept.
            if (Player_Ob != null)
            {
                //거리 계산
                float Dist = Vector3.Distance(Player_Ob.transform.position, transform.position);

                // In range, the zombie attacks on every tick: 10 HP each 0.2 s, or 50 HP per
                // second.
                if (Dist <= AttackDist) // 플레이어가 몬스터 일정 거리에서 사정거리보다 짧을 때 Attack.
                {
                    monsterstate = MonsterState.attack;
                }
                else
                    //몬스터가 플레이어의 위치를 한번이라도 파악했으면 추적
                    if(Player_Ob != null){
                    monsterstate = MonsterState.trace;
                    }
                    else{ monsterstate = MonsterState.move;}
            }
            switch (monsterstate) //몬스터의 상태에 맞는 동작수행.
            {
                case MonsterState.attack:
                    Animator.SetBool("Shoot_b", true);
                    Attack();

                    break;

                case MonsterState.trace:
                    nvAgent.destination = Player_Ob.transform.position;

                    break;
            }
        }

    }
    //몬스터가 공격하는 함수.
    public void Attack() 
    {
        float Deg_z = (Player_Ob.transform.position.z - transform.position.z);
        float Deg_x = (Player_Ob.transform.position.x - transform.position.x);


        float ResultRad = Mathf.Atan2(Deg_x, Deg_z);
        // Atan2(x, z) measures from +z, so a player straight along +x gives 90.
        float ResultDeg = ResultRad * Mathf.Rad2Deg;

        // The indicator takes the player's heading less the direction from the player to the
        // attacker, which is ResultDeg turned half round.
        float rotateDegree = Player_Ob.transform.eulerAngles.y - (ResultDeg + 180f);

        UI_HUDCombat.Instance.Do_DamagedDirection(rotateDegree);

        // Each call removes a fixed 10 HP.
        Player_Ob.GetComponent<PlayerController_Z>().CurHP -= 10;
    }


    //몬스터에게 데미지를 입혀주는 함수
    public void OnDamage(bool HeadShot,int AttackPower) {

        // A headshot doubles the damage (15 becomes 30) and tints red; a body hit tints blue.
        if (HeadShot) {
            AttackPower *= 2;
            CharacterColorDefault = false;
            mpb.SetColor("_Color", Color.red);
        }
        else {
            CharacterColorDefault = false;
            mpb.SetColor("_Color", Color.blue);
        }


        CurHP -= AttackPower;
        Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
        // Each hit restarts the timer. CheckLeaveTime sets the colour to green once it drops below
        // zero.
        DamageColorChangeTime = DamageColorChangeTime_Set;
        CheckDead();
    }

    public void CheckDead()
    { 
        // Zero or below ends the state coroutine at its next check.
        if(CurHP <= 0)
            {
                isDead = true;
            }
    }

    private void CheckLeaveTime() {

        DamageColorChangeTime -= Time.deltaTime;
        
        // CharacterColorDefault limits the colour reset to one property-block write per hit.
        if (DamageColorChangeTime < 0 && !CharacterColorDefault) {
            CharacterColorDefault = true;
            mpb.SetColor("_Color", Color.green);
            Character_Model.GetComponent<SkinnedMeshRenderer>().SetPropertyBlock(mpb);
        }

    }
}
