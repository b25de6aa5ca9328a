/*
 * Stamina asset: maximum, current value, consumption and regeneration rates and a fade duration,
 * with no reset method.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StaminaData", menuName = "WeaponDatas/StaminaData")]
public class StaminaData : ScriptableObject
{
    public float maxStamina = 100f;
    public float currentStamina = 100f;
    public float consumptionRate = 20f;
    public float regenerationRate = 15f;
    public float fadeDuration = 0.3f; 
}
