/*
 * Asset with five effect entries of one shape, each an unlock flag and four tuning numbers, plus a
 * reset that writes fixed starting values into them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AbilityStats", menuName = "Stats/AbilityStats")]
public class AbilityStats : ScriptableObject
{

    [System.Serializable]
    public class Ability
    {
        public bool isUnlocked = false;
        public float chance;
        public float duration;
        public float power;
        public float tickRate;
    }


    public Ability bleed;
    public Ability freeze;
    public Ability stun;
    public Ability crit;
    public Ability curse;


    /// <summary>
    /// Locks every effect again; fields that a line leaves out, such as stun power or crit
    /// duration, keep their current values.
    /// </summary>
    public void ResetToDefaults()
    {
        // Сбрасываем состояние по умолчанию
        bleed.isUnlocked = false; bleed.chance = 20f; bleed.duration = 3f; bleed.power = 5f; bleed.tickRate = 0.5f;
        freeze.isUnlocked = false; freeze.chance = 20f; freeze.duration = 1f; freeze.power = 0.5f;
        stun.isUnlocked = false; stun.chance = 20f; stun.duration = 1f;
        crit.isUnlocked = false; crit.chance = 20f; crit.power = 1.5f;
        curse.isUnlocked = false; curse.chance = 20f; curse.duration = 4f;
    }
}
