namespace EvvoVan.Helpers
{
    /// <summary>
    /// The store behind SettingsService: each setting is a string under its own key in the
    /// device's secure storage, because the session holds the access token and the password.
    /// </summary>
    public static class SecureSettings
    {
        /// <summary>
        /// Returns null when nothing is stored under the key.
        /// </summary>
        public static string? GetGeneralSettings(string key)
        {
            return SecureStorage.Default.GetAsync(key).GetAwaiter().GetResult();
        }

        public static void SetGeneralSettings(string key, string value)
        {
            SecureStorage.Default.SetAsync(key, value).GetAwaiter().GetResult();
        }

        public static void RemoveGeneralSettings(string key)
        {
            SecureStorage.Default.Remove(key);
        }
    }
}
