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
	/// server accepts or throws. The sender's account comes from the settings MAIL_SENDER and
	/// MAIL_PASSWORD, not from the build.
	/// </summary>
	public static void Send(String mailAddress, String mailDesc)
	{
		using MailMessage mail = new MailMessage(); 
		String strOS = "Android";
		String strBody = String.Format("OS : {0}" + Environment.NewLine + Environment.NewLine + "[ Mail Desc]" + Environment.NewLine + Environment.NewLine + "{1}", strOS, mailDesc);
		mail.From = new MailAddress(Environment.GetEnvironmentVariable("MAIL_SENDER"));
		mail.To.Add(mailAddress);
		mail.Subject = "메일제목";
		mail.Body = strBody;
			
		using SmtpClient smtpServer = new SmtpClient("smtp.gmail.com");
		smtpServer.Port = 587;
		smtpServer.Credentials = new NetworkCredential(Environment.GetEnvironmentVariable("MAIL_SENDER"), Environment.GetEnvironmentVariable("MAIL_PASSWORD"));

		smtpServer.EnableSsl = true;
		// This callback is process-wide, so it also applies to every other web request made after
		// this call.
		ServicePointManager.ServerCertificateValidationCallback =
			delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{ return sslPolicyErrors == SslPolicyErrors.None; };
		smtpServer.Send(mail);
	}
}
