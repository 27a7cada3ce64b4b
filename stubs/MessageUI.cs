// Stand-in for Xamarin.iOS MessageUI: the mail composer, with what it was given readable.
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;

namespace MessageUI;

public enum MFMailComposeResult : long
{
	Cancelled,
	Saved,
	Sent,
	Failed,
}

public class MFComposeResultEventArgs(MFMailComposeViewController controller, MFMailComposeResult result) : EventArgs
{
	public MFMailComposeViewController Controller { get; } = controller;
	public MFMailComposeResult Result { get; } = result;
}

public class MFMailComposeViewController : UIViewController
{
	// Without a mail account iOS makes no composer, and Xamarin.iOS throws.
	public MFMailComposeViewController()
	{
		if (!CanSendMail)
		{
			throw new Exception("Could not initialize an instance of the type 'MessageUI.MFMailComposeViewController': the native 'init' method returned nil.");
		}
	}

	public static bool CanSendMail => DeviceFacts.MailAccountSet;
	public event EventHandler<MFComposeResultEventArgs> Finished;

	// Stand-in: what the mail holds.
	public string Subject { get; private set; }
	public string[] ToRecipients { get; private set; } = Array.Empty<string>();
	public string MessageBody { get; private set; }
	public List<(string MimeType, string FileName, NSData Data)> Attachments { get; } = new();
	public void SetSubject(string subject) => Subject = subject;
	public void SetToRecipients(string[] recipients) => ToRecipients = recipients ?? Array.Empty<string>();
	public void SetMessageBody(string body, bool isHtml) => MessageBody = body;
	public void AddAttachmentData(NSData attachment, string mimeType, string fileName) => Attachments.Add((mimeType, fileName, attachment));

	// Stand-in hook: the person sends, saves or cancels; Finished is raised (the composer stays until dismissed).
	public void UserFinishes(MFMailComposeResult result) => Finished?.Invoke(this, new MFComposeResultEventArgs(this, result));
}
