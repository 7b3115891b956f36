using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// These lowercase strings are item type keys, and changing one changes every comparison using
    /// it.
    /// </summary>
    public static class InGameItemTypes
    {
        /// <summary>
        /// Skin
        /// </summary>
        public const string Skin = "skin";
        /// <summary>
        /// 疑似課金
        /// </summary>
        public const string VirtualCoin = "virtualcoin";
        /// <summary>
        /// Stage clear
        /// </summary>
        public const string Stage = "stage";
    }
}
