/*
 * Builds mailto links that open the device's mail client with a preset recipient, subject and
 * body. One sends a bug report with the device model, OS, language and server log text; the other
 * sends a video upload note.
 */
using UnityEngine;
public class EmailSender : MonoBehaviour
{
    public void SendMail_ServerLog()
    {
        string email = "support@studio.example";
        string subject = this.EscapeURL("Bug Report");
        string body = this.EscapeURL("Device Model : " + SystemInfo.deviceModel + "\n" + "Device OS : " + SystemInfo.operatingSystem + "\n" + "Device Language : " + Application.systemLanguage.ToString() + "\n" + UI_OutGame.Instance.ServerLog.text);

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }
    public void SendMail_Video()
    {
        string email = "support@studio.example";
        string subject = this.EscapeURL("Uplaod Video");
        string body = this.EscapeURL("YouTube URL");

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
