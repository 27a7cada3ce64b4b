// Stand-in for Xamarin.iOS MessageUI: the mail composer; what it was given stays readable, and the person
// finishing the mail is a stand-in hook.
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

public class MFComposeResultEventArgs(MFMailComposeViewController controller, MFMailComposeResult result, NSError error) : EventArgs
{
    public MFMailComposeViewController Controller { get; } = controller;
    public MFMailComposeResult Result { get; } = result;
    public NSError Error { get; } = error;
}

public class MFMailComposeViewController : UIViewController
{
    readonly List<(string MimeType, string FileName, NSData Data)> _attachments = new();

    public event EventHandler<MFComposeResultEventArgs> Finished;

    // Stand-in: what the mail holds.
    public string Subject { get; private set; }
    public string[] ToRecipients { get; private set; } = Array.Empty<string>();
    public string MessageBody { get; private set; }
    public bool IsHtml { get; private set; }
    public IReadOnlyList<(string MimeType, string FileName, NSData Data)> Attachments => _attachments;

    public void SetSubject(string subject) => Subject = subject;
    public void SetToRecipients(string[] recipients) => ToRecipients = recipients ?? Array.Empty<string>();

    public void SetMessageBody(string body, bool isHtml)
    {
        MessageBody = body;
        IsHtml = isHtml;
    }

    public void AddAttachmentData(NSData attachment, string mimeType, string fileName) => _attachments.Add((mimeType, fileName, attachment));

    // Stand-in hook: the person sends, saves or cancels; Finished is raised (the composer stays until dismissed).
    public void UserFinishes(MFMailComposeResult result) => Finished?.Invoke(this, new MFComposeResultEventArgs(this, result, null));
}
