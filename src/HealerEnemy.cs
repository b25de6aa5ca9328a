/*
 * An enemy that heals nearby allies on a timer. Start reuses BaseEnemy's attack range and offset
 * as the distance and point where it stops at a portal. Update runs the base behaviour first.
 * Then, while the healer is alive and has a target, it heals once Time.time reaches nextHealTime.
 * Each heal restores every living IDamageable on the enemy layer within healRange, except the
 * healer itself. Sound, punch, particles and flash play only when at least one ally was healed.
 */
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class HealerEnemy : BaseEnemy
{
    [Header("Healer Settings")]
    [SerializeField] private float healRange = 4f;
    [SerializeField] private float healAmount = 10f;
    [SerializeField] private float healRate = 3f;
    [SerializeField] private LayerMask enemyLayer;
    [SerializeField] private Vector2 healerDetectionOffset;

    [Header("Portal Stop Settings")]
    [SerializeField] private float stopRangeAtPortal = 2.5f;

    [Header("Particles")]
    [SerializeField] private ParticleSystem healParticles;
    
    private float nextHealTime;

    protected override void Start()
    {
        base.Start();
        // These lines run after base.Start, so their values replace any set there.
        attackRange = stopRangeAtPortal;
        attackOffset = healerDetectionOffset;
    }

    protected override void Update()
    {
        base.Update();

        if (isDead || target == null) return;

        if (Time.time >= nextHealTime)
        {
            PerformHeal();
        }
    }

    private void PerformHeal()
    {
        // The next heal is scheduled before the search, so a pass that finds nobody still waits
        // the full interval. For example, healRate 3 at time 10 gives the next try at 13.
        nextHealTime = Time.time + healRate;
        Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, healRange, enemyLayer);
        bool healedSomeone = false;

        foreach (var hit in targets)
        {
            // The healer's own collider may fall inside the circle when it is on enemyLayer; it is
            // skipped, so the healer never heals itself.
            if (hit.gameObject == gameObject) continue;

            IDamageable ally = hit.GetComponent<IDamageable>();
            if (ally != null && !ally.IsDead)
            {
                ally.Heal(healAmount);
                healedSomeone = true;
            }
        }

        // действия при реальном лечении
        if (healedSomeone)
        {
            PlayHealActionEffect();
        }
    }
    private void PlayHealActionEffect()
    {
        RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Enemies/E_HealSound");

        if (visualsTransform != null)
        {
            visualsTransform.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1);
        }

        // Запуск партиклов
        if (healParticles != null) healParticles.Play();
        PlayFlash(healFlashColor);
    }

    private void OnDrawGizmosSelected()
    {
        // Гизмо для поиска союзников (AoE)
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, healRange);

        // Отображение зоны до порталов
        Gizmos.color = Color.red;
        // The red circle matches attackOffset and attackRange as Start sets them, rotated by the
        // transform like the offset.
        Gizmos.DrawWireSphere((Vector2)transform.position + (Vector2)transform.TransformDirection(healerDetectionOffset), stopRangeAtPortal);
    }
}
