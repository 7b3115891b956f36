using UnityEngine;

namespace HyperCasual.Vibration
{
    public class VibrationManager : SettingsObject<VibrationManager>
    {
        public enum VibrationType
        {
            NotificationSuccess,
            ImpactLight,
            ImpactMedium,
            ImpactHeavy
        }

        /// <summary>
        /// Handheld has a single vibration, so every type gives the same one.
        /// </summary>
        public void Vibrate(VibrationType type)
        {
            Handheld.Vibrate();
        }
    }
}
