using UnityEngine;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Mail;
using System.Net;

public class SendMail : MonoBehaviour {
	public SendMail() {
	}

	/// <summary>
	/// Sends one plain-text mail over SMTP on port 587 with SSL enabled; the call blocks until the
	/// server accepts or throws.
	/// </summary>
	public static void Send(String mailAddress, String mailDesc)
	{
		MailMessage mail = new MailMessage(); 
		String strOS = "PC";
		// The OS label is always "Android" here; the "PC" value is overwritten before use.
		strOS = "Android";
		String strBody = String.Format("OS : {0}" + Environment.NewLine + Environment.NewLine + "[ Mail Desc]" + Environment.NewLine + Environment.NewLine + "{1}", strOS, mailDesc);
		mail.From = new MailAddress("보내는 사람 메일 주소");
		mail.To.Add(mailAddress);
		mail.Subject = "메일제목";
		mail.Body = strBody;
			
		SmtpClient smtpServer = new SmtpClient("smtp.gmail.com");
		smtpServer.Port = 587;
		smtpServer.Credentials = new NetworkCredential("보내는 사람 메일 주소", "보내는 사람 메일 비밀번호") as ICredentialsByHost;

		smtpServer.EnableSsl = true;
		// This callback is process-wide, so it also applies to every other web request made after
		// this call.
		ServicePointManager.ServerCertificateValidationCallback =
			delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{ return sslPolicyErrors == SslPolicyErrors.None; };
		smtpServer.Send(mail);
	}
}
