/// <summary>
/// Singleton Unity component behind the review prompt: both review buttons open the Android review
/// link and close the current window through ModuleMaster, and only Go_Review then shows the reward
/// window.
/// </summary>
public class Review : UnityEngine.MonoBehaviour {
    public int Rewards;

    public static Review Instance;

    public string ReviewURL_Android;
    public string ReviewURL_IOS;
    public string ReviewURL_Steam;

    public UnityEngine.GameObject Review_Window;
    public UnityEngine.GameObject Reward_Window;
    public UILabel Reward_Count;

    private void Awake() {
        Instance = this;
    }

    void Start() {
    }

    public void Go_Review() {
        UnityEngine.Application.OpenURL(ReviewURL_Android);
        ModuleMaster.Instance.Close_Window();

        // Leads on to Get_Reward, which sets the saved "GoReview" flag and adds Rewards to the
        // saved coins, e.g. 100 coins and Rewards 50 give 150.
        Reward_Window.SetActive(true);
    }


    //리뷰 보상
    public void Get_Reward() {
        ES2.Save<bool>(true, "GoReview");

        int coin = ES2.Load<int>(ModuleMaster.Instance.Coin);
        coin += Rewards;
        ES2.Save<int>(coin, ModuleMaster.Instance.Coin);

        ModuleMaster.Instance.Close_Window();
    }

    //리뷰하러 가기
    public void Go_Review_NoRewards() {
        UnityEngine.Application.OpenURL(ReviewURL_Android);
        ModuleMaster.Instance.Close_Window();

        // Hides the review window without offering the reward.
        Review_Window.SetActive(false);
    }
}
