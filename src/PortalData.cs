/*
 * Health and fade timing asset; the reset refills currentHealth from maxHealth, so an edited
 * maximum also becomes the refilled value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PortalData", menuName = "PlayerData/PortalData")]
public class PortalData : ScriptableObject
{
    public float maxHealth = 100f;
    public float currentHealth = 100f;
    public float fadeDuration = 0.3f;
    public float invulnerabilityTime = 0.4f;

    public void ResetToDefaults()
    {
        currentHealth = maxHealth;
    }
}
