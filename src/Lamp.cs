/*
 * Destructible prop that counts hits instead of subtracting damage. TakeDamage drops calls that
 * arrive within invulnerabilityTime of the last accepted hit, then flashes the sprite material,
 * shakes visualsTransform and calls Death once hitCount reaches health. Death spawns deathPS and
 * destroys the object.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class Lamp:MonoBehaviour,IDamageable
{
    [SerializeField] private Transform visualsTransform;
    [SerializeField] private float health = 3;
    [SerializeField] private SpriteRenderer spriteRenderer;
    private float invulnerabilityTime = .5f;
    [SerializeField] private GameObject deathPS;
    
    private bool isDead;
    private int hitCount;
    private float lastDamageTime;
    public void ApplyTakeDamageShake()
    {
        // A 0.2 s shake without fade-out, so it stays at full strength until it stops.
        visualsTransform.DOShakePosition(0.2f, strength: 0.2f, vibrato: 15, randomness: 90, fadeOut: false, randomnessMode: ShakeRandomnessMode.Full);
    }
    public float Health => health;
    public bool IsDead => isDead;
    public bool IsBase => false;
    public void Death()
    {
        isDead = true;
        Instantiate(deathPS, transform.position,Quaternion.identity);
        // The flash is killed so its completion does not reach the destroyed renderer.
        spriteRenderer.material.DOKill();
        Destroy(gameObject);
    }
    

    public void Heal(float healValue)
    {
    }

    public void TakeDamage(float damageValue, bool isCritical, bool ignoreInvul = false)
    {
        // With a 0.5 s window, hits at 1.0 s and 1.5 s count but one at 1.3 s is ignored.
        if (Time.time < lastDamageTime+invulnerabilityTime)
        {
            return;
        }
        lastDamageTime = Time.time;
        // The flash rises to 1 in 0.05 s and only then, through OnComplete, fades back to 0 over
        // 0.15 s.
        spriteRenderer.material.DOFloat(1,"_FlashAmount", .05f).OnComplete(() =>
        {
            spriteRenderer.material.DOFloat(0,"_FlashAmount", .15f);

        });
        hitCount += 1;
        ApplyTakeDamageShake();
        // health serves as a hit limit: with 3, the third accepted hit destroys the lamp whatever
        // the damage amount.
        if (hitCount >=health)
        {
            Death();
        }
    }
}
