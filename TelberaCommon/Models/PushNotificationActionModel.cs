namespace Telbera.Common.Models
{
    /// <summary>
    /// The action a push notification carries, decrypted from its "data" field.
    /// </summary>
    public class PushNotificationActionModel
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
