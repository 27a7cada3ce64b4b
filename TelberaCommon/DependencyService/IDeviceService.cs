using System;
using System.Collections.Generic;

namespace Telbera.Common.DependencyService
{
    /// <summary>
    /// Device facts and actions: network state, bundle version, mail and phone calls.
    /// </summary>
    public interface IDeviceService
    {
        bool IsOnline { get; }

        string BundleVersion { get; }

        event EventHandler NetworkStatusChanged;

        void SendEmail(string toEmail, string subject, string text, string filePath);

        void SendEmailNew(string toEmail, string subject, string text, List<string> filePaths);

        void MakeCall(string phoneNumber);

        void Initialize();
    }
}
