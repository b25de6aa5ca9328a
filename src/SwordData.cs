/*
 * Tuning asset for the sword's damage, speed, size, spin and eased attack timing, with a reset for
 * some of these.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SwordData", menuName = "WeaponDatas/SwordData")]
public class SwordData : ScriptableObject
{
    [Header("Settings")]
    public float damage = 10f;
    public float attackSpeed = 1f; 
    public float weaponSize = 1f;

    [Header("Spin Settings")]
    public float spinSpeed = 3f; 
    public float singleAttackDuration = 0.25f; 

    [Header("Smoothing")]
    public AnimationCurve attackCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    
    /// <summary>
    /// attackSpeed and attackCurve are not touched here and keep their current values.
    /// </summary>
    public void ResetToDefaults()
    {
        damage = 10f;
        spinSpeed = 10f;
        weaponSize = 1f;
        singleAttackDuration = 0.25f;
    }
}
