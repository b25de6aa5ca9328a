using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base the enemies walk to and strike. Its health lives in the PortalData asset, so it carries
/// over from one level to the next.
/// </summary>
public class Portal : MonoBehaviour, IDamageable
{
    [SerializeField] private PortalData portalData;
    [SerializeField] private Image healthFill;

    private float lastDamageTime;

    private bool isDead = false;
    public bool IsDead => isDead;

    // Bolts pass through the portal without hurting it.
    public bool IsBase => true;

    private void Start()
    {
        // Health is not refilled here; the bar starts at what the asset holds, without easing.
        healthFill.fillAmount = portalData.currentHealth / portalData.maxHealth;
    }

    public void TakeDamage(float damageValue, bool isCritical = false, bool ignoreInvul = false)
    {
        if (isDead) return;
        // Same window as BaseEnemy: ordinary hits within invulnerabilityTime of the last accepted
        // one are dropped, and hits that ignore it neither get blocked nor restart the window.
        if (!ignoreInvul && Time.time < lastDamageTime + portalData.invulnerabilityTime) return;
        if (!ignoreInvul) lastDamageTime = Time.time;

        portalData.currentHealth -= damageValue;
        UpdateHealthBar();

        // The flag keeps Lose to one call, however many hits land after health reaches zero.
        if (portalData.currentHealth <= 0)
        {
            isDead = true;
            GameProcessManager.Instance.Lose();
        }
    }

    public void Heal(float healValue)
    {
        if (isDead) return;
        // Capped at maxHealth, e.g. 90 plus 20 with a cap of 100 gives 100.
        portalData.currentHealth = Mathf.Min(portalData.currentHealth + healValue, portalData.maxHealth);
        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        healthFill.DOFillAmount(portalData.currentHealth / portalData.maxHealth, portalData.fadeDuration);
    }
}
