/*
 * Fades scene lighting between day and night once the local player's Step_InRoom reaches 3. Update
 * compares DefenceMode's Night with Night_Before and starts Do_Night or Do_Day on each change.
 * Each coroutine steps the main light, ambient intensity and reflection intensity by 0.05 twenty
 * times at 0.15 s, which takes about 3 s. It then snaps them to 0 or 1 and toggles the player's
 * point lights. Do_Day also refreshes the day label and ends the networked game once dayz exceeds
 * 10.
 */
using UnityEngine;
using System.Collections;

public class DayNight : MonoBehaviour {
    public static DayNight Instance;
    public GameObject MainLight;
    public GameObject MainCamera;
	void Awake () 
    {
        Instance = this;
	}
	
	void Start () 
    {
	}
	
	
	void Update () 
    {
        // Night_Before is left unchanged here, so a switch made before step 3 is still picked up
        // once step 3 is reached.
        if (PlayerController_Z.Instance.Step_InRoom < 3)
            return;

        if (DefenceMode.Instance.Night != DefenceMode.Instance.Night_Before)
        {
            // Copying first means each change starts only one coroutine.
            DefenceMode.Instance.Night_Before = DefenceMode.Instance.Night;

            if(DefenceMode.Instance.Night)
                StartCoroutine (Do_Night());
            else
                StartCoroutine (Do_Day());
        }
	}

    public IEnumerator Do_Night()
    {
        // The message and sound play only at exactly step 3; higher steps fade silently.
        if(PlayerController_Z.Instance.Step_InRoom == 3)
        {
            Massage.Instance.Do_Massage_Bottom("M_NightOn",7,Color.red);
            SoundManager.Instance.Night.Play();
        }

        //빛 조절 설정
        for(int i = 0; 20>i ; i++)
        {
            // If Night flips back mid-fade, the remaining iterations skip the yield and finish at
            // once. The final snap below is then skipped, and the Do_Day started by Update takes
            // over.
            if(DefenceMode.Instance.Night)
            {
                MainLight.GetComponent<Light>().intensity -= 0.05f;
                RenderSettings.ambientIntensity -= 0.05f;
                RenderSettings.reflectionIntensity -= 0.05f;
                
                yield return new WaitForSeconds(0.15f);
            }
        }

        if(DefenceMode.Instance.Night)
        {
            // Twenty steps of 0.05 bring 1 to roughly 0; setting exact values removes float drift.
            MainLight.GetComponent<Light>().intensity = 0;
            RenderSettings.ambientIntensity = 0;
            RenderSettings.reflectionIntensity = 0;

            PlayerController_Z.Instance.PointLight_Weapon.SetActive (true);
            PlayerController_Z.Instance.PointLight_Character.SetActive (true);
        }
    }


    public IEnumerator Do_Day()
    {
        if(PlayerController_Z.Instance.Step_InRoom == 3)
        {
            Massage.Instance.Do_Massage_Bottom("M_DayOn",7,Color.red);
        }
        
        //빛 조절 설정
        for(int i = 0; 20>i ; i++)
        {
            if(!DefenceMode.Instance.Night)
            {
                MainLight.GetComponent<Light>().intensity += 0.05f;
                RenderSettings.ambientIntensity += 0.05f;
                RenderSettings.reflectionIntensity += 0.05f;
                
                yield return new WaitForSeconds(0.15f);
            }
        }
        
        //Day고정
        DefenceMode.Instance.Dayz_T.text = string.Format ("{0}", DefenceMode.Instance.dayz );
        
        //10일째부터는 끝
        if(DefenceMode.Instance.dayz > 10)
        {
            // dayz of 11 or more: GameClear goes to every client, and the room is closed and
            // hidden so no one new joins.
            DefenceMode.Instance.PV.RPC("GameClear",PhotonTargets.All);
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;

            Room_Property.Instance.Set_RoomValue_Bool("r_gameend",true);
            Room_Property.Instance.Set_RoomValue_Bool("r_oncombat",false);
        }
        
        
        if(!DefenceMode.Instance.Night)
        {
            // Exact day values are set only if night has not started again during the fade.
            MainLight.GetComponent<Light>().intensity = 1f;
            RenderSettings.ambientIntensity = 1;
            RenderSettings.reflectionIntensity = 1;

            PlayerController_Z.Instance.PointLight_Weapon.SetActive (false);
            PlayerController_Z.Instance.PointLight_Character.SetActive (false);
        }
    }
}
