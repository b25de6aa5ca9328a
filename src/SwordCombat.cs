using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Cursor weapon. A press gives one full turn over singleAttackDuration; holding attack past it
/// keeps the sword spinning at spinSpeed turns a second while stamina lasts.
/// </summary>
public class SwordCombat : MonoBehaviour
{
    [SerializeField] private SwordData swordData;
    [SerializeField] private AbilityStats abilities;
    [SerializeField] private InputActionReference attackAction;
    [SerializeField] private Transform visualsTransform;
    public LayerMask enemyLayer;
    [Header("Hitbox Settings")]
    // The blade's reach around the sword's pivot at weaponSize 1.
    public float hitRadius = 1.5f;

    private bool isAttacking;
    private bool isHeld;
    private float restRotation;
    private Coroutine attackCoroutine;
    private HashSet<IDamageable> targetsHitThisTurn = new HashSet<IDamageable>();

    private void Start()
    {
        ApplyWeaponSettings();
    }

    private void OnAttackStarted(InputAction.CallbackContext context)
    {
        isHeld = true;
        // A press during a turn only keeps the spin going; a new attack needs stamina to start.
        if (!isAttacking && StaminaManager.Instance.HasStamina)
            attackCoroutine = StartCoroutine(PerformAttack());
    }

    private void OnAttackCanceled(InputAction.CallbackContext context)
    {
        isHeld = false;
    }

    private IEnumerator PerformAttack()
    {
        isAttacking = true;
        StaminaManager.Instance.SetConsuming(true);
        restRotation = transform.eulerAngles.z;
        // Clearing the set per turn lets each target be hit at most once per turn, even though
        // hits are checked every frame.
        targetsHitThisTurn.Clear();

        // The first turn is shaped by the curve and always plays out, so a short press still
        // gives one full clockwise turn.
        float elapsed = 0f;
        float duration = swordData.singleAttackDuration;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float curveValue = swordData.attackCurve.Evaluate(elapsed / duration);
            transform.rotation = Quaternion.Euler(0, 0, restRotation - 360f * curveValue);
            PerformHitDetection();
            yield return null;
        }

        // Past the first turn the spin goes on until release or until stamina runs out.
        float turned = 0f;
        targetsHitThisTurn.Clear();
        while (isHeld && StaminaManager.Instance.HasStamina)
        {
            turned += 360f * swordData.spinSpeed * Time.deltaTime;
            if (turned >= 360f)
            {
                // The leftover angle carries into the next turn so the spin keeps an even speed.
                turned %= 360f;
                targetsHitThisTurn.Clear();
            }
            transform.rotation = Quaternion.Euler(0, 0, restRotation - turned);
            PerformHitDetection();
            yield return null;
        }

        EndAttack();
    }

    private void EndAttack()
    {
        StaminaManager.Instance.SetConsuming(false);
        transform.rotation = Quaternion.Euler(0, 0, restRotation);
        isAttacking = false;
    }

    private void PerformHitDetection()
    {
        // The turn sweeps the whole circle, so every target within reach of the pivot is hit.
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, hitRadius * swordData.weaponSize, enemyLayer);

        foreach (Collider2D col in hits)
        {
            IDamageable damageable = col.GetComponent<IDamageable>();
            if (damageable != null && !damageable.IsDead && !targetsHitThisTurn.Contains(damageable))
            {
                targetsHitThisTurn.Add(damageable);

                bool isCrit = false;
                float finalDamage = swordData.damage;
                // The roll is an integer from 0 to 99, compared against chance as a percentage.
                if (abilities.crit.isUnlocked && Random.Range(0, 100) < abilities.crit.chance)
                {
                    finalDamage *= abilities.crit.power;
                    isCrit = true;
                }

                damageable.TakeDamage(finalDamage, isCrit, false);
                ApplyDebuffs(col.gameObject);
            }
        }
    }

    private void ApplyDebuffs(GameObject enemyObj)
    {
        EnemyDebuffs debuffController = enemyObj.GetComponent<EnemyDebuffs>();
        if (debuffController == null) return;
        // One roll is shared by all debuffs, as with the hammer's normal hit.
        int roll = Random.Range(0, 100);

        if (abilities.bleed.isUnlocked && roll < abilities.bleed.chance)
            debuffController.ApplyBleed(abilities.bleed.duration, abilities.bleed.power, abilities.bleed.tickRate);
        if (abilities.freeze.isUnlocked && roll < abilities.freeze.chance)
            debuffController.ApplyFreeze(abilities.freeze.duration, abilities.freeze.power);
        if (abilities.stun.isUnlocked && roll < abilities.stun.chance)
            debuffController.ApplyStun(abilities.stun.duration);
        if (abilities.curse.isUnlocked && roll < abilities.curse.chance)
            debuffController.ApplyCurse(abilities.curse.duration);
    }

    public void ApplyWeaponSettings()
    {
        if (swordData != null && visualsTransform != null)
        {
            visualsTransform.localScale = new Vector3(swordData.weaponSize, swordData.weaponSize, 1f);
        }
    }

    private void OnEnable()
    {
        // The handlers added here are removed in OnDisable, so enabling twice does not
        // double-subscribe.
        attackAction.action.Enable();
        attackAction.action.started += OnAttackStarted;
        attackAction.action.canceled += OnAttackCanceled;
    }

    private void OnDisable()
    {
        attackAction.action.Disable();
        attackAction.action.started -= OnAttackStarted;
        attackAction.action.canceled -= OnAttackCanceled;

        // Deactivating the sword stops its coroutine mid-turn, which would otherwise leave stamina
        // draining and the sword locked out of new attacks.
        if (isAttacking)
        {
            StopCoroutine(attackCoroutine);
            EndAttack();
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (swordData == null) return;
        Gizmos.color = isAttacking ? Color.red : Color.cyan;
        Gizmos.DrawWireSphere(transform.position, hitRadius * swordData.weaponSize);
    }
}
