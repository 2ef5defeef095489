/*
 * Maps short vibration names to the explicit system sound IDs they carry.
 */
using UnityEngine;

namespace BRIREREL
{
    public enum BRIRERELSystemSoundID
    {
        VibrateShort1 = 4095,
        VibrateShort2 = 1519,
        VibrateShort3 = 1520,
        VibrateShort4 = 1521,
    }
}
