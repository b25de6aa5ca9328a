using DG.Tweening;
using System.Collections;
using UnityEngine;

/// <summary>
/// Timed debuffs for one enemy; every active routine adds one to activeDebuffsCount and the tint
/// returns to white only when that count falls back to zero.
/// </summary>
public class EnemyDebuffs : MonoBehaviour
{
    private BaseEnemy enemy;
    private SpriteRenderer spriteRenderer;
    private float baseSpeed;
    private float baseDamage;

    [Header("Debuff Colors")]
    [SerializeField] private Color bleedColor = Color.red;
    [SerializeField] private Color freezeColor = Color.cyan;
    [SerializeField] private Color stunColor = Color.gray;
    [SerializeField] private Color curseColor = new Color(0.5f, 0f, 0.5f);
    [SerializeField] private float colorTransitionSpeed = 0.3f;

    [Header("Debuff Effects")]
    [SerializeField] private ParticleSystem bleedPs;
    [SerializeField] private ParticleSystem freezePs;
    [SerializeField] private ParticleSystem stunPS;
    [SerializeField] private ParticleSystem cursePS;

    private Coroutine bleedCoroutine;
    private int activeDebuffsCount = 0;
    private int activeFreezesCount = 0;

    private void Awake()
    {
        enemy = GetComponent<BaseEnemy>();
        spriteRenderer = enemy.GetComponentInChildren<SpriteRenderer>();
    }

    private void Start()
    {
        // Captured in Start rather than Awake so BaseEnemy has already set its own Speed and
        // Damage; freeze and curse restore these values, not the ones current at the time they
        // were applied.
        baseSpeed = enemy.Speed;
        baseDamage = enemy.Damage;
    }

    private void UpdateColor(Color targetColor)
    {
        // Completing the running tween first means the new tint starts from the finished previous
        // color instead of blending from a half-done one.
        spriteRenderer.DOKill(true);
        spriteRenderer.DOColor(targetColor, colorTransitionSpeed);
    }

    private void CheckAndResetColor()
    {
        if (activeDebuffsCount <= 0)
        {
            // Only white is restored, so when one debuff ends while another is still running the
            // sprite keeps the color of whichever debuff started last.
            spriteRenderer.DOColor(Color.white, colorTransitionSpeed);
        }
    }

    public void ApplyBleed(float duration, float damagePerTick, float tickRate)
    {
        // Bleed never stacks: a new application restarts the timer. The stopped routine never runs
        // its tail, so its increment of activeDebuffsCount is undone here.
        if (bleedCoroutine != null) { StopCoroutine(bleedCoroutine); activeDebuffsCount--; }
        bleedCoroutine = StartCoroutine(BleedRoutine(duration, damagePerTick, tickRate));
    }

    /// <summary>
    /// Stun and curse are not tracked, so repeated calls run side by side and the first one to end
    /// restores movement or damage for both. Freezes are counted, and speed returns when the last
    /// one ends.
    /// </summary>
    public void ApplyFreeze(float duration, float slowPower) => StartCoroutine(FreezeRoutine(duration, slowPower));
    public void ApplyStun(float duration) => StartCoroutine(StunRoutine(duration));
    public void ApplyCurse(float duration) => StartCoroutine(CurseRoutine(duration));

    private IEnumerator BleedRoutine(float dur, float dmg, float tickRate)
    {
        activeDebuffsCount++;
        UpdateColor(bleedColor);
        bleedPs.gameObject.SetActive(true);
        float elapsed = 0;
        float tickTimer = 0;

        while (elapsed < dur)
        {
            float delta = Time.deltaTime;
            elapsed += delta;
            tickTimer += delta;

            // Leftover time carries over into the next tick, e.g. tickRate 0.5 with a 0.6 total
            // gives a tick and 0.1 toward the next; at most one tick fires per frame.
            if (tickTimer >= tickRate)
            {
                enemy.TakeBleedDamage(dmg);
                tickTimer -= tickRate;
            }
            yield return null;
        }

        activeDebuffsCount--;
        CheckAndResetColor();
        bleedPs.gameObject.SetActive(false);
        bleedCoroutine = null;
    }

    private IEnumerator FreezeRoutine(float dur, float power)
    {
        activeDebuffsCount++;
        UpdateColor(freezeColor);
        freezePs.gameObject.SetActive(true);
        activeFreezesCount++;
        // slowPower is a fraction of base speed: 0.3 gives 70% speed, 1 stops the enemy, and
        // values above 1 give a negative speed.
        enemy.Agent.speed = baseSpeed * (1 - power);

        yield return new WaitForSeconds(dur);

        if (--activeFreezesCount == 0) enemy.Agent.speed = baseSpeed;
        activeDebuffsCount--;
        CheckAndResetColor();
        freezePs.gameObject.SetActive(false);
    }

    private IEnumerator StunRoutine(float dur)
    {
        activeDebuffsCount++;
        UpdateColor(stunColor);
        stunPS.gameObject.SetActive(true);
        // The agent is switched off, as the knockbacks do: BaseEnemy.CheckAttackRange would undo
        // isStopped on the next frame, and an agent that is off neither walks nor strikes.
        enemy.Agent.enabled = false;        
        yield return new WaitForSeconds(dur);       
        // A dead enemy's agent stays off so it does not resume moving when the stun ends.
        if (!enemy.isDead)
        {
            enemy.Agent.enabled = true;
        }       
        activeDebuffsCount--;
        CheckAndResetColor();
        stunPS.gameObject.SetActive(false);

    }

    private IEnumerator CurseRoutine(float dur)
    {
        activeDebuffsCount++;
        UpdateColor(curseColor);
        cursePS.gameObject.SetActive(true);
        enemy.Damage = 0;
        yield return new WaitForSeconds(dur);
        enemy.Damage = baseDamage;
        activeDebuffsCount--;
        CheckAndResetColor();
        cursePS.gameObject.SetActive(false);

    }
}
