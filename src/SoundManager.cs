/*
 * Scales the sound sources by the player's saved volume settings and picks clips for game events.
 * Start first lets Sound create any missing volume keys, then records each source's inspector
 * volume as a baseline and multiplies it by the saved setting; Sound calls Sound_Set again
 * whenever a slider moves. Two coroutines cover a random zombie ambience loop during combat and a
 * delayed fade-out of any source.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;
	public AudioSource BGM;

	public AudioSource Intro; //시작 출발신호
	public AudioSource GameOver; //게임오버

	public AudioSource Attack; //공격
	public AudioSource HeadShot; //헤드샷
	public AudioSource Reload; //재장전
	public AudioSource Damaged; //피해

	public AudioSource Kill; //죽이기
	public AudioSource Dead; //죽음

	public AudioSource FootStep; //발자국

	public AudioSource Z_TurnZombie_isMine; //변신
	public AudioSource Z_TurnZombie; //변신

	public AudioSource Z_Attack; //좀비 공격
	public AudioSource Z_Dead; //좀비 사망

	public AudioSource Z_BackGround; //좀비 환경음
	public AudioSource Z_Eating; //먹기

	public AudioSource Night; //밤 진입
	
	public AudioSource Hit; //때림
		
	/// <summary>
	/// Weapon is indexed by Set_Weapon's argument; TurnZombie_Clip and Z_Dead_Clip need at least
	/// three clips and Z_BackGround_Clip at least six for the random picks below.
	/// </summary>
	public AudioClip[] Weapon;
	public AudioClip[] Reload_Clip;
	public AudioClip[] Damaged_Clip;
	public AudioClip[] TurnZombie_Clip;
	public AudioClip[] Z_Attack_Clip;
	public AudioClip[] Z_Dead_Clip;
	public AudioClip[] Z_BackGround_Clip;
	public AudioClip Stage_Start; //시작
	public AudioClip GameOver_defence; //디펜스 게임 오버
	public AudioClip GameOver_Teambattle; //게임 오버
	public AudioClip GameOver_Zombie; //게임 오버

	public float BGM_Volumn_Ini;
	/// <summary>
	/// Baselines of the seventeen effect sources; Sound_Ini and Sound_Set share this index order,
	/// so it needs at least 17 slots.
	/// </summary>
	public float[] FX_Volumn_Ini;

	void Awake()
	{
		Instance = this;		
	}
	
	void Start() {
		Sound.Instance.Ini_Sound();
		Sound_Ini();
		Sound_Set();
		Sound.Instance.Check_Volumn_BGM();
		Sound.Instance.Check_Volumn_SoundFX();
	}

	public void Sound_Ini()
	{
		// Baselines are read from the sources' current volumes, so this must run before Sound_Set
		// scales them; running it again afterwards would take scaled volumes as new baselines.
		BGM_Volumn_Ini = BGM.volume;
		FX_Volumn_Ini [0] = Intro.volume;
		FX_Volumn_Ini [1] = GameOver.volume;
		FX_Volumn_Ini [2] = Attack.volume;
		FX_Volumn_Ini [3] = HeadShot.volume;
		FX_Volumn_Ini [4] = Reload.volume;
		FX_Volumn_Ini [5] = Damaged.volume;
		FX_Volumn_Ini [6] = Kill.volume;
		FX_Volumn_Ini [7] = Dead.volume;
		FX_Volumn_Ini [8] = FootStep.volume;
		FX_Volumn_Ini [9] = Z_TurnZombie_isMine.volume;
		FX_Volumn_Ini [10] = Z_TurnZombie.volume;
		FX_Volumn_Ini [11] = Z_Attack.volume;
		FX_Volumn_Ini [12] = Z_Dead.volume;
		FX_Volumn_Ini [13] = Z_BackGround.volume;
		FX_Volumn_Ini [14] = Z_Eating.volume;
		FX_Volumn_Ini [15] = Night.volume;
		FX_Volumn_Ini [16] = Hit.volume;
	}

	public void Sound_Set()
	{
		// Each volume is baseline times saved setting, e.g. 0.8 × 0.5 gives 0.4.
		BGM.volume = BGM_Volumn_Ini * ES2.Load<float>("BGM_Volumn");
		Intro.volume = FX_Volumn_Ini [0] * ES2.Load<float>("SoundFX_Volumn");
		GameOver.volume = FX_Volumn_Ini [1] * ES2.Load<float>("SoundFX_Volumn");
		Attack.volume = FX_Volumn_Ini [2] * ES2.Load<float>("SoundFX_Volumn");
		HeadShot.volume = FX_Volumn_Ini [3] * ES2.Load<float>("SoundFX_Volumn");
		Reload.volume = FX_Volumn_Ini [4] * ES2.Load<float>("SoundFX_Volumn");
		Damaged.volume = FX_Volumn_Ini [5] * ES2.Load<float>("SoundFX_Volumn");
		Kill.volume = FX_Volumn_Ini [6] * ES2.Load<float>("SoundFX_Volumn");
		Dead.volume = FX_Volumn_Ini [7] * ES2.Load<float>("SoundFX_Volumn");
		FootStep.volume = FX_Volumn_Ini [8] * ES2.Load<float>("SoundFX_Volumn");
		Z_TurnZombie_isMine.volume = FX_Volumn_Ini [9] * ES2.Load<float>("SoundFX_Volumn");
		Z_TurnZombie.volume = FX_Volumn_Ini [10] * ES2.Load<float>("SoundFX_Volumn");
		Z_Attack.volume = FX_Volumn_Ini [11] * ES2.Load<float>("SoundFX_Volumn");
		Z_Dead.volume = FX_Volumn_Ini [12] * ES2.Load<float>("SoundFX_Volumn");
		Z_BackGround.volume = FX_Volumn_Ini [13] * ES2.Load<float>("SoundFX_Volumn");
		Z_Eating.volume = FX_Volumn_Ini [14] * ES2.Load<float>("SoundFX_Volumn");
		Night.volume = FX_Volumn_Ini [15] * ES2.Load<float>("SoundFX_Volumn");
		Hit.volume = FX_Volumn_Ini [16] * ES2.Load<float>("SoundFX_Volumn");
	}

	public void Set_Weapon(int value)
	{
		Attack.clip = Weapon [value];
	}

	//////////////////////////////// ZOMBIE /////////////////////////////////////////////
	public void PlayerTurnZombie() {

		// The int overload excludes its upper bound, so this picks clip 0, 1 or 2.
		int clipIndex = Random.Range (0, 3);
		Z_TurnZombie.clip = TurnZombie_Clip [clipIndex];
		Z_TurnZombie.Play ();
	}
	public void ZombieAttack() {

	}
	public void ZombieDead() {
		int clipIndex = Random.Range (0, 3);
		Z_Dead.clip = Z_Dead_Clip [clipIndex];
		Z_Dead.Play ();
	}
	public IEnumerator ZombieBackGroundSound() {		
		
		// Combat is checked only before each clip, so the loop ends after the current wait once
		// r_oncombat turns false.
		while (Room_Property.Instance.r_oncombat) {


		int clipIndex = Random.Range (0, 6);
		Z_BackGround.clip = Z_BackGround_Clip [clipIndex];
		Z_BackGround.Play ();
		// Int bounds give a whole number of seconds from 1 to 7 between clips.
		float waitTime = Random.Range (1, 8);
		
		yield return new WaitForSeconds (waitTime);
		}

	}

	/// <summary>
	/// After five seconds, lowers the volume in ten one-second steps to zero: from 0.6 it goes
	/// 0.54, 0.48 and so on to 0. It neither stops the source nor restores its volume.
	/// </summary>
	public IEnumerator SoundOff(AudioSource Ob)
	{
		yield return new WaitForSeconds(5);

		float startVolume =  Ob.volume;

		for(int i = 9; i >= 0; i-- )
		{
			Ob.volume = i * startVolume / 10;
			yield return new WaitForSeconds(1);
		}	
	}
}
