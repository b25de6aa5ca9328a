/*
 * Tuning asset for the hammer, split into a normal attack and a charged attack whose damage and
 * stamina cost each have a minimum and a maximum, plus a partial reset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Hammer Data", menuName = "WeaponDatas/Hammer Data")]
public class HammerData : ScriptableObject
{
    [Header("Basic Settings")]
    public float weaponSize = 1f;
    public float moveSpeed = 5f;

    [Header("Normal Attack")]
    public float normalDamage = 15f;
    public float normalAttackDuration = 0.2f; 
    /// <summary>
    /// The default curve eases from value 0 to 1 over a normalized time of 0 to 1.
    /// </summary>
    public AnimationCurve attackCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    
    // СКОЛЬКО СТАМИНЫ ВОССТАНАВЛИВАЕТ ЗА 1 УДАР
    public float staminaGainPerHit = 10f;

    [Header("Charged Attack")]
    public float minChargeTime = 0.2f;    
    public float maxChargeTime = 2.0f;    
    public float minChargedDamage = 30f;
    public float maxChargedDamage = 100f;
    public float chargedDamageMultiplier = 1.5f; 
    public float chargedAttackDuration = 0.35f; 
    public AnimationCurve chargedAttackCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("Stamina Costs")]
    public float baseStaminaCost = 20f;
    public float maxStaminaCost = 60f;

    [Header("Effects")]
    public float knockbackForce = 15f;
    public float chargedDebuffChanceMultiplier = 1.5f;
    
    /// <summary>
    /// Sets size, damages and attack durations back to their initializer values; move speed,
    /// curves, charge times, stamina and effect fields are left as they are.
    /// </summary>
    public void ResetToDefaults()
    {
        weaponSize = 1f;
        normalDamage = 15f;
        minChargedDamage = 30f;
        maxChargedDamage = 100f;
        normalAttackDuration = 0.2f;
        chargedAttackDuration = 0.35f;
    }
}
