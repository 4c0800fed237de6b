/*
 * Holds balance numbers set in the scene, reached through Instance: min and max ranges for player,
 * weapon and zombie stats, a team-battle win count, a zombie-mode end time and per-mode coin
 * rewards. In the code shown, DefenceMode reads only Reward_DefenceMode_Day and multiplies it by
 * the days survived.
 */
using UnityEngine;

public class GamebalanceManager : MonoBehaviour {
    public static GamebalanceManager Instance;
    public int TeamBattleWinCount;
    public double GameEndTime_Zombie;

    public int Level;
    public int First_Level;

    public int HP_Min;
    public int HP_Max;

    public int Accuracy_Min;
    public int Accuracy_Max;

    public int Move_Min;
    public int Move_Max;

    public int Jump_Min;
    public int Jump_Max;

    public int HeadShotDefence_Min;
    public int HeadShotDefence_Max;

    public int Weapon_AttackPower_Min;
    public int Weapon_AttackPower_Max;

    public int Zombie_HP_Min;
    public int Zombie_HP_Max;

    public int Zombie_AttackPower_Min;
    public int Zombie_AttackPower_Max;

    public int WeaponSpeed_Min;
    public int WeasponSpeed_Max;

    public int Weight_Min;
    public int Weight_Max;

    public int Reward_DefenceMode_Day;
    public int Reward_TeamBattle_Win;
    public int Reward_Teambattle_Lost;
    public int Reward_Zombie_Win;
    public int Reward_Zombie_Lost;
    public int Reward_ZombieIO_Unit;
    void Awake()
    {
        Instance = this;
    }

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
