namespace Telbera.CloudSync.Common.CloudPersistence
{
    public static class CryptoEngine
    {
        /// <summary>
        /// The AES key text of blob keys (32 ASCII characters, used as UTF-8 bytes).
        /// </summary>
        public const string Key = "Tb7qLm2XvR9sK4wZpN8cY3hF6jD1gA5e";
    }
}
