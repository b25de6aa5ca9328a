/*
 * An enemy that explodes when it reaches a portal or dies. AttackPortal only calls Death. Death
 * explodes once, guarded by isDead, and then runs the base death. The explosion spawns particles
 * and plays a sound. It damages one portal in range and knocks the sword and hammer cursors away
 * from the blast. Other living enemies in the radius are pushed outward and stunned for the length
 * of the push.
 */
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class KamikazeEnemy : BaseEnemy
{
    [Header("Kamikaze Explosion Settings")]
    [SerializeField] private float explosionRadius = 3f;
    [SerializeField] private float explosionDamage = 15f;
    [SerializeField] private float cursorKnockbackForce = 10f;
    [SerializeField] private float enemyKnockbackForce = 2f;
    [SerializeField] private float enemyKnockbackDuration = 0.4f;
    [SerializeField] private LayerMask enemyLayer;
    [SerializeField] private ParticleSystem explosionParticles;



    public override void AttackPortal(Portal portal)
    {
        // Камикадзе взрывается при достижении портала
        Death();
    }

    // Переопределяем Death, вызываемый при смерти или победе над порталом
    public override void Death()
    {
        // An enemy already marked dead returns here, so a second Death call does not explode
        // again.
        if (isDead) return;
       
        // Explode runs first, while isDead is still false and the position is still that of the
        // blast.
        Explode(); // Вызываем взрыв перед базовой смертью
        base.Death();
    }

    private void Explode()
    {
        // 0. ВИЗУАЛЬНАЯ ЧАСТЬ (Партиклы)
        if (explosionParticles != null)
        {
            // The particles are a separate, unparented instance destroyed 2 seconds later, so they
            // do not depend on the enemy's object.
            ParticleSystem ps = Instantiate(explosionParticles, transform.position, Quaternion.identity);
            ps.Play();
            Destroy(ps.gameObject, 2f);
        }
        // 1. ЗВУК
        RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Enemies/E_BOOMBABACH");

        // 2. УРОН ПОРТАЛУ
        Collider2D hitPortal = Physics2D.OverlapCircle(transform.position, explosionRadius, portalLayer);
        // OverlapCircle returns a single collider, so at most one portal is damaged even when
        // several lie inside the radius.
        if (hitPortal != null)
        {
            Portal portal = hitPortal.GetComponent<Portal>();
            if (portal != null) portal.TakeDamage(explosionDamage);
        }

        // 3. УДАР ПО ПРИЦЕЛУ
        SwordMovement swordCursor = Object.FindFirstObjectByType<SwordMovement>();
        HammerMovement hammerCursor = Object.FindFirstObjectByType<HammerMovement>();

        if (swordCursor != null)
        {
            Vector2 cursorDir = (swordCursor.transform.position - transform.position).normalized;
            swordCursor.ApplyCursorKnockback(cursorDir, cursorKnockbackForce);
        }
        if (hammerCursor != null)
        {
            Vector2 cursorDir = (hammerCursor.transform.position - transform.position).normalized;
            hammerCursor.ApplyCursorKnockback(cursorDir, cursorKnockbackForce);
        }
        // 4. ЭФФЕКТ ДЛЯ ВРАГОВ (Стан + Отталкивание)
        PushNearbyEnemies();
    }

    private void PushNearbyEnemies()
    {
        Collider2D[] nearbyEnemies = Physics2D.OverlapCircleAll(transform.position, explosionRadius, enemyLayer);

        foreach (var enemyCol in nearbyEnemies)
        {
            // The kamikaze's own collider can match enemyLayer, so it is excluded from the push.
            if (enemyCol.gameObject == gameObject) continue; // Себя не трогаем

            BaseEnemy targetEnemy = enemyCol.GetComponent<BaseEnemy>();
            if (targetEnemy != null && !targetEnemy.isDead)
            {
                // Вычисляем направление "от взрыва"
                Vector2 dirToOutside = (enemyCol.transform.position - transform.position).normalized;

                // Оглушаем и толкаем
                ApplyKnockbackToEnemy(targetEnemy, dirToOutside);
            }
        }
    }

    /// <summary>
    /// Disabling the agent lets DOMove move the transform without the agent holding it in place.
    /// The agent is re-enabled on completion only if the target still exists and is alive. For
    /// example, a force of 2 moves the target 2 units along the direction.
    /// </summary>
    private void ApplyKnockbackToEnemy(BaseEnemy target, Vector2 direction)
    {
        // 1. Отключаем NavMeshAgent, чтобы он не мешал толчку
        target.Agent.enabled = false;

        // 2. Толкаем врага
        Vector3 targetPos = target.transform.position + (Vector3)direction * enemyKnockbackForce;

        target.transform.DOMove(targetPos, enemyKnockbackDuration)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => {
                // Возвращаем управление врагу, когда он миновал стадию отлета
                if (target != null && !target.isDead)
                    target.Agent.enabled = true;
            });

        // 3. Накладываем гарантированный стан через компонент врага
        EnemyDebuffs debuffs = target.GetComponent<EnemyDebuffs>();
        if (debuffs != null)
        {
            // The stun lasts as long as the push, 0.4 seconds by default for both. The stun also
            // turns the agent off and back on when it ends.
            debuffs.ApplyStun(enemyKnockbackDuration);
        }
    }
}
