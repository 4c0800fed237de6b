/*
 * Reads the released version from a store page and compares it with Application.version as floats.
 * Start runs as a coroutine: it times itself in HUD debug slots 11 and 12, loads the page off the
 * main thread, and takes the text of a content div whose itemprop is softwareVersion. An update
 * window and backdrop are shown only when the store version is an even number that differs from
 * the app version. Go_Update opens the same url.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using HtmlAgilityPack;

public class VersionChecker : MonoBehaviour
{
    public GameObject VersionCheck_Ob;
    public string url; //릴리스 버전 URL - (https://play.google.com/store/apps/details?id= 로 시작하는 URL.)

    public UILabel _textVersion;

    public float StoreVersion;
    public float AppVersion;

    private IEnumerator Start()
    {
        UI_HUDCombat.Instance.DisPlayDataName[11].text = "V_Start";
        UI_HUDCombat.Instance.DisPlayData[11].text = string.Format("{0}", DateTime.Now + "_" + DateTime.Now.Millisecond);

        // Google Play Store에 작성된 현재 배포된 버전 확인
        var webGet = new HtmlWeb();
        // The page loads off the main thread, so the game keeps running while Start waits for it.
        // A failed load counts as an empty page.
        var load = Task.Run(() => webGet.Load(url));
        while (!load.IsCompleted) yield return null;
        var document = load.Status == TaskStatus.RanToCompletion ? load.Result : new HtmlDocument();
        string ver = string.Empty;

        // When several divs match, the last one wins; with none, ver stays empty and the
        // NoMarketVersion branch runs.
        HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//div[@class='content']");
        if (nodes != null)
        {
            foreach (HtmlNode node in nodes)
            {
                if (node.GetAttributeValue("itemprop", string.Empty).Equals("softwareVersion"))
                {
                    ver = node.InnerText;
                }
            }
        }

        if (ver == string.Empty) {
            UI_HUDCombat.Instance.DisPlayDataName[13].text = "NoMarketVersion";
            UI_HUDCombat.Instance.DisPlayData[13].text = "True";
        }else{
       
            // The invariant culture parses "1.5" the same in every locale; text that is not a
            // number makes float.Parse throw and ends the coroutine there.
            StoreVersion = float.Parse(ver, CultureInfo.InvariantCulture);
            AppVersion = float.Parse(Application.version, CultureInfo.InvariantCulture);



            // Float remainder: 4.0 % 2 is 0 and goes on to the comparison, while 3.0 gives 1 and
            // 4.1 gives about 0.1, both of which take this branch and show no update prompt.
            if (StoreVersion % 2 != 0)
            {
                UI_HUDCombat.Instance.DisPlayDataName[13].text = "holsu";
                UI_HUDCombat.Instance.DisPlayData[13].text = "holsu";
 
            }
            else {
                UI_HUDCombat.Instance.DisPlayDataName[13].text = "jjaksu";
                UI_HUDCombat.Instance.DisPlayData[13].text = "jjaksu";

                // Compared as floats, so "1.10" and "1.1" count as the same version.
                if (StoreVersion != AppVersion)
                {
                    _textVersion.text = "Go to Update"+string.Format("{0}", StoreVersion);
                    VersionCheck_Ob.SetActive(true);
                    ModuleMaster.Instance.BackGroundButton.SetActive(true);
                }
            }


        }

        UI_HUDCombat.Instance.DisPlayDataName[9].text = "StoreVersion";
        UI_HUDCombat.Instance.DisPlayData[9].text = string.Format("{0}", StoreVersion);

        UI_HUDCombat.Instance.DisPlayDataName[10].text = "AppVersion";
        UI_HUDCombat.Instance.DisPlayData[10].text = string.Format("{0}", AppVersion);

        UI_HUDCombat.Instance.DisPlayDataName[12].text = "V_End";
        UI_HUDCombat.Instance.DisPlayData[12].text = string.Format("{0}", DateTime.Now + "_" + DateTime.Now.Millisecond);
    }

    public void Go_Update() {

        Application.OpenURL(url);
    }
}
