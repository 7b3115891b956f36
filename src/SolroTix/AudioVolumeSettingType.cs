/*
 * Selects which volume setting applies: Master, MasterBGM or MasterSE.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace SolroTix
{
    public enum AudioVolumeSettingType
    {
        Master,
        MasterBGM,
        MasterSE
    }
}
