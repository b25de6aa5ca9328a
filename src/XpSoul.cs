/*
 * XP pickup that bobs up and down and pulses a shader flash while enabled, and counts as
 * damageable so that hits collect it. Health starts at 1, and once damage brings it to zero or
 * below, Death stops both tweens and hands the soul to XPManager.Instance.PickUp. OnEnable resets
 * the death flag, health, scale and flash values, so the object can be disabled and enabled again
 * for reuse.
 */
using UnityEngine;
using DG.Tweening;

public class XpSoul : MonoBehaviour, IDamageable
{
    [Header("XP Settings")]
    public float xpCount = 5f;

    [Header("Hover Animation")]
    [SerializeField] private float bobAmount = 0.3f;
    [SerializeField] private float bobDuration = 1.2f;

    [Header("Gleam Effect (Flash)")]
    [SerializeField] private float gleamIntensity = 1f;
    [SerializeField] private float gleamDuration = 0.6f;
    [SerializeField] private Color gleamColor = Color.white;

    [SerializeField] private SpriteRenderer spriteRenderer;

    /// <summary>
    /// A single hit of 1 or more collects the soul; two hits of 0.6 bring health to -0.2 and
    /// collect it on the second.
    /// </summary>
    private float health = 1f;

    // Property IDs del shader
    private static readonly int FlashAmountProp = Shader.PropertyToID("_FlashAmount");
    private static readonly int FlashColorProp = Shader.PropertyToID("_FlashColor");

    public float Health { get { return health; } }
    
    private bool isDead = false;
    public bool IsDead
    {
        get { return isDead; }
    }

    private bool isBase = false;
    public bool IsBase
    {
        get { return isBase; }
    }

    //------------ Methods ------------//

    private void Awake()
    {
        // Falls back to a SpriteRenderer on the same GameObject when none is assigned.
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

    private void OnEnable()
    {
        isDead = false;
        health = 1f;
        transform.localScale = Vector3.one; // Reset scale

        // Setup inicial del material
        if (spriteRenderer != null)
        {
            // Accessing material gives this renderer its own material instance, so flash values
            // here do not change other sprites using the same material asset.
            spriteRenderer.material.SetColor(FlashColorProp, gleamColor);
            spriteRenderer.material.SetFloat(FlashAmountProp, 0f);
        }

        StartAnimations();
    }

    private void OnDisable()
    {
        transform.DOKill();
        
        // Detener tweens al volver al pool
        if (spriteRenderer != null)
        {
            spriteRenderer.material.DOKill();
        }
    }

    /// <summary>
    /// The bob is relative: with the defaults, the soul rises 0.3 units over 1.2 seconds and
    /// returns, repeating forever from wherever it was enabled.
    /// </summary>
    private void StartAnimations()
    {
        // Animación: Bob vertical infinita
        transform.DOMoveY(bobAmount, bobDuration)
            .SetRelative(true)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo)
            .SetUpdate(true); // Update ignorando Time.timeScale por si acaso

        // Animación: Gleam Effect (Flash)
        if (spriteRenderer != null)
        {
            // The flash amount starts at the 0 set in OnEnable and rises to gleamIntensity over
            // gleamDuration, then falls back, repeating.
            spriteRenderer.material.DOFloat(gleamIntensity, FlashAmountProp, gleamDuration)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo)
                .SetUpdate(true);
        }
    }

    public void Death()
    {
        if (isDead) return; // Prevenir doble ejecución
        isDead = true;

        // Detener secuencias de DOTween antes de volver al pool
        transform.DOKill();
        if (spriteRenderer != null)
        {
            spriteRenderer.material.DOKill();
        }

        // isDead is already set at this point, so any damage arriving during or after pickup
        // returns early.
        XPManager.Instance.PickUp(this);
    }

    public void Heal(float healValue)
    {
    }

    public void TakeDamage(float damageValue, bool isCritical, bool ignoreInvul = false)
    {
        // Dead souls ignore further hits, so Death runs at most once per enable.
        if (isDead) return;

        health -= damageValue;
        if (health <= 0)
        {
            Death();
        }
    }
}
