namespace HyperCasual.IOUtility
{
    /// <summary>
    /// Nothing in the game writes these values, so they are read as plain ints.
    /// </summary>
    public static class PlayerPrefs
    {
        public static int LoadEncryptedInt(string key, int defaultValue)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
        }
    }
}
