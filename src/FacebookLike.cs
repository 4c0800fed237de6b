/*
 * Sends the player to a social page and pays a coin reward. Go_Facebook opens the page and the
 * reward window, and that window's Get_Reward adds Rewards to the coins saved under ModuleMaster's
 * coin key.
 */
using UnityEngine;
using UnityEngine.Networking;
using I2.Loc;
using UnityEngine.SceneManagement;

public class FacebookLike : MonoBehaviour {
    public int Rewards;
    public static FacebookLike Instance;
    public string FacebookURL;
    public GameObject FaceBookLike_Window;
    public GameObject Rewards_Window;

    public UILabel Reward_Count;
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Reward_Count.text = "x" + string.Format("{0}", Rewards);
    }
    public void Go_Facebook()
    {
        Application.OpenURL(FacebookURL);
        ModuleMaster.Instance.Close_Window();
        Rewards_Window.SetActive(true);
    }
    public void Get_Reward()
    {
        ES2.Save(true, "GoFacebook");
        // Saved total is loaded, raised and written back, e.g. 120 saved plus Rewards 50 stores
        // 170; the GoFacebook flag is saved first.
        int coin = ES2.Load<int>(ModuleMaster.Instance.Coin);
        coin += Rewards;
        ES2.Save(coin, ModuleMaster.Instance.Coin);
        ModuleMaster.Instance.Close_Window();
    }
    public void Go_FaceBook_NoReward()
    {
        Application.OpenURL(FacebookURL);
        ModuleMaster.Instance.Close_Window();
    }
}
