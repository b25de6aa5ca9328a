/*
 * Turns a held attack input into hammer swings. Pressing starts a charge, and Update drains
 * stamina once the minimum charge time passes. Releasing, or running dry mid-charge, picks a
 * normal swing below that time or a charged swing scaled by stamina spent. Each swing is a
 * coroutine that rotates the object along a curve and runs an oriented box overlap every frame,
 * damaging each target at most once per swing. isCharging and isAttacking gate the states, and
 * ResetVisuals clears the charge counters after every swing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class HammerCombat : MonoBehaviour
{
    [SerializeField] private HammerData weaponSettings;
    [SerializeField] private AbilityStats abilities;
    [SerializeField] private InputActionReference attackAction;
    [SerializeField] private TrailRenderer trailRenderer;
    [SerializeField] private Transform visualsTransform;
    [SerializeField] private GameObject impactEffect;
    public LayerMask enemyLayer;
    [Header("Hitbox Settings")]
    public Vector2 normalHitboxSize = new Vector2(1.5f, 1.5f);
    public Vector2 chargedHitboxSize = new Vector2(3f, 3f);
    public Vector2 hitboxOffset = new Vector2(0f, 1f);
    [Header("Charge Visual Settings")]
    public float maxChargeScale = 1.5f;
    public float maxChargeShake = 0.15f;
    public Color normalColor = Color.white;
    public Color chargedColor = Color.yellow;

    /// <summary>
    /// Stays set for the whole swing coroutine; it blocks new charges and releases until the swing
    /// ends.
    /// </summary>
    private bool isAttacking;
    private bool isCharging;
    private float chargeTimer;
    /// <summary>
    /// Stamina taken during the current charge; its share of maxStaminaCost sets the charged
    /// damage.
    /// </summary>
    private float staminaConsumedOnCharge;
    private Vector3 originalVisualsPos;
    private SpriteRenderer weaponSprite;
    /// <summary>
    /// Cleared at the start of each swing, so a target caught in several frames of one swing is
    /// damaged once.
    /// </summary>
    private HashSet<IDamageable> targetsHitThisSwing = new HashSet<IDamageable>();

    private FMOD.Studio.EventInstance chargeSoundInstance;
    private bool isChargeSoundPlaying = false;

    private void Start()
    {
        if (trailRenderer != null) trailRenderer.emitting = false;
        if (visualsTransform != null)
        {
            originalVisualsPos = visualsTransform.localPosition;
            weaponSprite = visualsTransform.GetComponent<SpriteRenderer>();
        }
        ApplyWeaponSettings();

        // The instance starts once a charge passes the minimum time, stops on release or disable,
        // and is released in OnDestroy.
        chargeSoundInstance = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/InGameSFX/Player/Weapons/Hammer/H_PowerAttackCharge");

    }

    private void Update()
    {
        HandleChargeLogic();
    }

    private void HandleChargeLogic()
    {
        if (isCharging && !isAttacking)
        {
            chargeTimer += Time.deltaTime;

            // Below minChargeTime nothing is drained and no visuals change, so a short tap stays a
            // normal attack.
            if (chargeTimer >= weaponSettings.minChargeTime)
            {
                if (!isChargeSoundPlaying)
                {
                    chargeSoundInstance.start();
                    isChargeSoundPlaying = true;
                }

                float chargeRange = weaponSettings.maxChargeTime - weaponSettings.minChargeTime;
                // Stamina drains evenly across the charge window: with min 0.3 s, max 1.3 s and
                // max cost 20, the rate is 20 per second.
                float staminaPerSecond = weaponSettings.maxStaminaCost / chargeRange;

                if (staminaConsumedOnCharge < weaponSettings.maxStaminaCost && StaminaManager.Instance.HasStamina)
                {
                    float frameCost = staminaPerSecond * Time.deltaTime;
                    float remainingNeeded = weaponSettings.maxStaminaCost - staminaConsumedOnCharge;
                    // Caps the last frame's cost so the total never passes maxStaminaCost.
                    frameCost = Mathf.Min(frameCost, remainingNeeded);

                    StaminaManager.Instance.ConsumeStaminaManual(frameCost);
                    staminaConsumedOnCharge += frameCost;
                }
                else if (!StaminaManager.Instance.HasStamina && staminaConsumedOnCharge < weaponSettings.maxStaminaCost)
                {
                    ReleaseAttack();
                    return;
                }

                UpdateChargeVisuals();
            }
        }
    }

    private void ReleaseAttack()
    {
        // Guards against a second release: an automatic release clears isCharging, so the later
        // input release does nothing.
        if (!isCharging || isAttacking) return;
        isCharging = false;

        StopChargeSound();

        // Charge strength comes from stamina spent, not time held: with 10 of 20 spent,
        // chargePercent is 0.5.
        float chargePercent = Mathf.Clamp01(staminaConsumedOnCharge / weaponSettings.maxStaminaCost);
        if (chargeTimer >= weaponSettings.minChargeTime)
            StartCoroutine(PerformChargedAttack(chargePercent));
        else
        {
            // A tap costs half the base stamina cost, taken before the swing starts.
            StaminaManager.Instance.ConsumeStaminaManual(weaponSettings.baseStaminaCost * 0.5f);
            StartCoroutine(PerformNormalAttack());
        }
    }

    private void StopChargeSound()
    {
        if (isChargeSoundPlaying)
        {
            chargeSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            isChargeSoundPlaying = false;
        }
    }

    private void OnAttackStarted(InputAction.CallbackContext context)
    {
        if (isAttacking) return;

        // Counters restart so values left from a prior charge are not reused.
        isCharging = true;
        chargeTimer = 0f;
        staminaConsumedOnCharge = 0f;
    }

    private void OnAttackCanceled(InputAction.CallbackContext context)
    {
        ReleaseAttack();
    }

    private void OnDestroy()
    {
        chargeSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        chargeSoundInstance.release();
    }

    private IEnumerator PerformNormalAttack()
    {
        isAttacking = true;
        targetsHitThisSwing.Clear();
        if (trailRenderer != null) trailRenderer.emitting = true;

        FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Player/Weapons/Hammer/H_Swing");

        float elapsed = 0f;
        float duration = weaponSettings.normalAttackDuration;
        float startRotation = transform.eulerAngles.z;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t runs from 0 to about 1 over the duration. The curve maps t to swing progress, and
            // up to 180 degrees are subtracted from the start angle, so the swing turns clockwise.
            float t = elapsed / duration;

            float curveValue = weaponSettings.attackCurve.Evaluate(t);

            float fullSwingDegrees = 180f;
            float currentRotation = startRotation - (fullSwingDegrees * curveValue);

            transform.rotation = Quaternion.Euler(0, 0, currentRotation);

            // Hit detection runs on every frame of the swing, so the box sweeps through the arc.
            PerformHitDetection(weaponSettings.normalDamage, normalHitboxSize, false, 1f);
            yield return null;
        }

        ResetVisuals();
        isAttacking = false;
    }

    private IEnumerator PerformChargedAttack(float chargePercent)
    {
        isAttacking = true;
        targetsHitThisSwing.Clear();
        if (trailRenderer != null) trailRenderer.emitting = true;

        float elapsed = 0f;
        float duration = weaponSettings.chargedAttackDuration;
        float startRotation = transform.eulerAngles.z;

        // Short pause before the charged swing begins.
        yield return new WaitForSeconds(0.05f);

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;

            float curveValue = weaponSettings.chargedAttackCurve.Evaluate(t);

            float fullSwingDegrees = 220f;
            float currentRotation = startRotation - (fullSwingDegrees * curveValue);

            transform.rotation = Quaternion.Euler(0, 0, currentRotation);

            // The value is the same every frame: with minimum 10, maximum 30 and chargePercent 0.5
            // it gives 20, which PerformHitDetection then multiplies by chargedDamageMultiplier.
            float currentDamage = Mathf.Lerp(weaponSettings.minChargedDamage, weaponSettings.maxChargedDamage, chargePercent);
            PerformHitDetection(currentDamage, chargedHitboxSize, true, weaponSettings.chargedDamageMultiplier);

            yield return null;
        }

        if (impactEffect != null)
        {
            Vector2 effectPos = transform.TransformPoint(hitboxOffset);
            Instantiate(impactEffect, effectPos, Quaternion.identity);
        }

        FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Player/Weapons/Hammer/H_PowerAttack");

        ResetVisuals();
        isAttacking = false;
    }

    private void PerformHitDetection(float baseDamage, Vector2 size, bool isCharged, float multiplier)
    {
        Vector2 hitboxPos = transform.TransformPoint(hitboxOffset);
        // The box sits at hitboxOffset in local space and is sized by the x scale only. It turns
        // with the z rotation so it follows the swing, and only colliders on enemyLayer are
        // returned.
        Collider2D[] hits = Physics2D.OverlapBoxAll(hitboxPos, size * transform.localScale.x, transform.eulerAngles.z, enemyLayer);

        foreach (Collider2D col in hits)
        {
            IDamageable damageable = col.GetComponent<IDamageable>();
            if (damageable != null && !damageable.IsDead && !targetsHitThisSwing.Contains(damageable))
            {
                targetsHitThisSwing.Add(damageable);

                bool isCrit = false;
                // The crit multiplies after the charged multiplier, so damage, multiplier and crit
                // power compound.
                float finalDamage = baseDamage * multiplier;
                if (abilities.crit.isUnlocked && Random.Range(0, 100) < abilities.crit.chance)
                {
                    finalDamage *= abilities.crit.power;
                    isCrit = true;
                }

                damageable.TakeDamage(finalDamage, isCrit, isCharged);

                if (isCharged)
                {
                    BaseEnemy enemy = col.GetComponent<BaseEnemy>();
                    if (enemy != null && enemy.Agent != null)
                    {
                        enemy.Agent.enabled = false;
                        // Knockback points from the hammer's centre to the enemy and moves it
                        // knockbackForce units over 0.2 s. Navigation stays off until the tween
                        // ends, and only an alive enemy gets it back.
                        Vector3 dir = col.transform.position - transform.position;
                        Vector2 dir2D = dir.normalized;
                        col.transform.DOMove((Vector2)col.transform.position + dir2D * weaponSettings.knockbackForce, 0.2f)
                           .OnComplete(() => { if (enemy != null && !enemy.isDead) enemy.Agent.enabled = true; });
                    }
                }
                // Only normal hits play the hit sound and refund stamina, once per target, so a
                // swing through three targets refunds three times.
                if (!isCharged)
                {
                    FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Player/Weapons/Hammer/H_Hit");
                    StaminaManager.Instance.HealStamina(weaponSettings.staminaGainPerHit);
                }

                ApplyDebuffs(col.gameObject, isCharged);
            }
        }
    }

    private void ApplyDebuffs(GameObject enemyObj, bool isCharged)
    {
        EnemyDebuffs debuffController = enemyObj.GetComponent<EnemyDebuffs>();
        if (debuffController == null) return;
        int roll = Random.Range(0, 100);
        // Charged hits scale every debuff chance: with bleed chance 20 and multiplier 2, bleed
        // applies on rolls 0 to 39 of the single shared roll.
        float debuffMult = isCharged ? weaponSettings.chargedDebuffChanceMultiplier : 1f;

        if (abilities.bleed.isUnlocked && roll < abilities.bleed.chance * debuffMult)
            debuffController.ApplyBleed(abilities.bleed.duration, abilities.bleed.power, abilities.bleed.tickRate);
        if (abilities.freeze.isUnlocked && roll < abilities.freeze.chance * debuffMult)
            debuffController.ApplyFreeze(abilities.freeze.duration, abilities.freeze.power);
        // Charged hits also make the stun half again as long.
        if (abilities.stun.isUnlocked && roll < abilities.stun.chance * debuffMult)
            debuffController.ApplyStun(abilities.stun.duration * (isCharged ? 1.5f : 1f));
        if (abilities.curse.isUnlocked && roll < abilities.curse.chance * debuffMult)
            debuffController.ApplyCurse(abilities.curse.duration);
    }

    private void ResetVisuals()
    {
        if (trailRenderer != null) trailRenderer.emitting = false;
        if (visualsTransform != null)
        {
            visualsTransform.localPosition = originalVisualsPos;
            // Scale and colour ease back to rest over 0.2 s.
            visualsTransform.DOScale(Vector3.one * weaponSettings.weaponSize, 0.2f).SetEase(Ease.OutBack);
            if (weaponSprite != null) weaponSprite.DOColor(normalColor, 0.2f);
        }
        // Clearing the counters here lets the next press start from zero, even after an automatic
        // release on empty stamina.
        chargeTimer = 0f;
        staminaConsumedOnCharge = 0f;
    }

    public void ApplyWeaponSettings()
    {
        if (weaponSettings != null && visualsTransform != null)
        {
            visualsTransform.localScale = new Vector3(weaponSettings.weaponSize, weaponSettings.weaponSize, 1f);
        }
    }

    private void OnEnable()
    {
        // The started and canceled callbacks bracket the hold. OnDisable unsubscribes the same
        // handlers and stops the charge sound so it does not keep playing.
        attackAction.action.Enable();
        attackAction.action.started += OnAttackStarted;
        attackAction.action.canceled += OnAttackCanceled;
    }

    private void OnDisable()
    {
        attackAction.action.Disable();
        attackAction.action.started -= OnAttackStarted;
        attackAction.action.canceled -= OnAttackCanceled;

        StopChargeSound();
    }

    private void OnDrawGizmos()
    {
        if (weaponSettings == null) return;
        // Editor preview: the box shows the charged size once a charge passes minChargeTime, and
        // it is drawn red while swinging, yellow while charging and cyan otherwise.
        Vector2 currentSize = isCharging && chargeTimer >= weaponSettings.minChargeTime ? chargedHitboxSize : normalHitboxSize;
        Gizmos.color = isAttacking ? Color.red : (isCharging ? Color.yellow : Color.cyan);
        // The gizmo matrix applies the object's scale, which matches the scaled overlap size when
        // the scale is uniform.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
        Gizmos.DrawWireCube(hitboxOffset, currentSize);
    }
    private void UpdateChargeVisuals()
    {
        // This percent is time-based, unlike the stamina-based one used on release: with min 0.3
        // s, max 1.3 s and 0.8 s held, it is 0.5.
        float chargePercent = Mathf.Clamp01((chargeTimer - weaponSettings.minChargeTime) / (weaponSettings.maxChargeTime - weaponSettings.minChargeTime));
        if (visualsTransform != null)
        {
            visualsTransform.localScale = Vector3.one * weaponSettings.weaponSize * Mathf.Lerp(1f, maxChargeScale, chargePercent);
            // Shake starts only past half charge and reaches (1 − 0.5) × 0.15 = 0.075 units at
            // full charge with the default maxChargeShake.
            if (chargePercent > 0.5f)
            {
                float shakeAmount = (chargePercent - 0.5f) * maxChargeShake;
                visualsTransform.localPosition = originalVisualsPos + (Vector3)Random.insideUnitCircle * shakeAmount;
            }
            if (weaponSprite != null)
            {
                weaponSprite.color = Color.Lerp(normalColor, chargedColor, chargePercent);
            }
        }
    }
}
