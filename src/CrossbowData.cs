/*
 * Tuning asset for the crossbow: move speed, stamina cost and regen, arrow prefab, damage range,
 * charge time, pierce limit and knockback, plus a partial reset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCrossbowData", menuName = "WeaponDatas/CrossbowData")]
public class CrossbowData : ScriptableObject
{
    [Header("Movement")] 
    public float moveSpeed = 5f;
    
    [Header("Stamina Settings")] 
    public float normalShotCost = 15f;
    public float maxStaminaRegen = 20f;
    
    [Header("Shot Settings")]
    public GameObject arrowPrefab;
    public float minDamage = 10f;
    public float maxDamage = 50f;
    public float arrowSpeed = 20f;
    public float arrowSize = 1f;
    public float timeToCharge = 1.5f; 
    public int maxPierceCount = 5;

    [Header("Knockback")]
    public float heavyKnockbackForce = 4f; 
    public float heavyKnockbackDuration = 0.3f;
    
    // Метод для сброса статов баланса
    public void ResetToDefaults()
    {
        minDamage = 10f;
        maxDamage = 50f;
        arrowSpeed = 20f;
        arrowSize = 1f;
    }
}
