/*
 * Moves a pooled projectile along its own right axis each frame and resolves trigger contacts.
 * Each new, living, non-base IDamageable takes one hit with an optional crit and shared-roll
 * debuffs, and heavy arrows also apply a tweened knockback. Setup must run before each flight: it
 * sets speed, damage and pierce, clears the hit set and arms a 3-second despawn. Touching the
 * Walls layer or running out of pierce despawns the arrow early.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine; 

public class CrossbowArrow : MonoBehaviour
{
    [SerializeField] private AbilityStats abilities;
    private float damage;
    private float speed;
    private float size;
    private int pierceRemaining;
    private bool isHeavy;

    private float kbForce;
    private float kbDuration;
     
    /// <summary>
    /// Targets already damaged this flight, so a target that re-enters the trigger is not hit
    /// again.
    /// </summary>
    private HashSet<IDamageable> hitTargets = new HashSet<IDamageable>();

    public void Setup(float dmg, float spd, float sz, int pierce, bool heavy, float kbF, float kbD)
    {
        damage = dmg;
        speed = spd;
        size = sz; 
        pierceRemaining = pierce;
        isHeavy = heavy;
        kbForce = kbF;
        kbDuration = kbD;
        transform.localScale = new Vector3(size, size, 1f);

        hitTargets.Clear();
        // Clears any despawn timer armed by an earlier Setup on this instance, so the new flight
        // gets its full 3 seconds.
        CancelInvoke();
        Invoke("ReturnToPool", 3f);
    }
    public void Awake()
    { 
        transform.localScale = new Vector3(size, size, 1f); 
    }

    void Update()
    {
        // Translate works in local space by default, so the arrow flies along its rotated facing.
        transform.Translate(Vector3.right * speed * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        IDamageable target = collision.GetComponent<IDamageable>();

        if (target != null && !target.IsDead && !hitTargets.Contains(target) && !target.IsBase)
        {
            hitTargets.Add(target);

            bool isCrit = false;
            float finalDamage = damage;
            if (abilities.crit.isUnlocked && UnityEngine.Random.Range(0, 100) < abilities.crit.chance)
            {
                finalDamage *= abilities.crit.power;
                isCrit = true;
            }
                target.TakeDamage(finalDamage, isCrit, false);
            ApplyDebuffs(collision.gameObject);

            if (isHeavy)
            {
                BaseEnemy enemy = collision.GetComponent<BaseEnemy>();
                if (enemy != null) ApplyKnockback(enemy);
            }

            // Pierce counts extra targets: with pierce 2 the count goes 2 to 1 to 0 on the first
            // two hits, and the third hit despawns.
            if (pierceRemaining <= 0) ReturnToPool();
            else pierceRemaining--;
        }

        // Bit test of the collider's layer against the Walls mask; it runs even when the contact
        // was also a target.
        if (((1 << collision.gameObject.layer) & LayerMask.GetMask("Walls")) != 0)
        {
            ReturnToPool();
        }
    }
    private void ApplyDebuffs(GameObject enemyObj)
    {
        EnemyDebuffs debuffController = enemyObj.GetComponent<EnemyDebuffs>();
        if (debuffController == null) return;

        // One roll serves every debuff. With roll 15, a debuff at chance 20 applies and one at
        // chance 10 does not.
        int roll = UnityEngine.Random.Range(0, 100);

        if (abilities.bleed.isUnlocked && roll < abilities.bleed.chance)
            debuffController.ApplyBleed(abilities.bleed.duration, abilities.bleed.power, abilities.bleed.tickRate);

        if (abilities.freeze.isUnlocked && roll < abilities.freeze.chance)
            debuffController.ApplyFreeze(abilities.freeze.duration, abilities.freeze.power);

        if (abilities.stun.isUnlocked && roll < abilities.stun.chance)
            debuffController.ApplyStun(abilities.stun.duration);

        if (abilities.curse.isUnlocked && roll < abilities.curse.chance)
            debuffController.ApplyCurse(abilities.curse.duration);
    }
    private void ApplyKnockback(BaseEnemy enemy)
    {
        // Navigation is off during the tween and is re-enabled only if the enemy still exists and
        // is alive.
        enemy.Agent.enabled = false;
        Vector3 dir = transform.right;

        enemy.transform.DOMove(enemy.transform.position + dir * kbForce, kbDuration)
             .SetEase(Ease.OutQuad)
             .OnComplete(() => { if (enemy != null && !enemy.isDead) enemy.Agent.enabled = true; });
    }

    private void ReturnToPool() { Lean.Pool.LeanPool.Despawn(gameObject); }
}
