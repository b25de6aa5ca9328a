using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Lean.Pool;
using UnityEngine.UI;

/// <summary>
/// Boss driven by a small state machine: idle, then spawn, then shielded until its spawned enemies
/// are gone, then idle again. Death is one-way and freezes further state changes.
/// </summary>
public class GuldanBoss : MonoBehaviour, IDamageable
{


    [SerializeField] private float currentHealth;

    [Header("Visuals Ref")]
    public List<GameObject> enemyPrefabs;
    public GameObject spawnIndicatorPrefab;
    [SerializeField] private GameObject shieldVisual;
    [SerializeField] private Transform visualsTransform; // Ephemeral memory art parentı
    [SerializeField] private SpriteRenderer spriteRenderer; // Flash ve dissolve shader'ı için
    [SerializeField] private Image healthFill;
    [SerializeField] private GameParameters gameParameters;

    [Header("Stats")]
    [SerializeField] private float maxHealth = 500f;
    [SerializeField] private float invulnerabilityTime = 0.2f;

    [Header("State Settings")]
    public float idleTime = 3f;
    public int enemiesToSpawnCount = 5;
    public float spawnRadius = 5f;
    public float indicatorShrinkTime = 1.2f;
    // Indicators that have not spawned their enemy yet; the shield holds while any are pending.
    [HideInInspector] public int pendingSpawns;

    [Header("Death & Victory Settings")]
    [SerializeField] private GameObject deathExplosionPrefab; // Suyun yok olma efekti
    [SerializeField] private float deathDuration = 2f;         // Erimenin kaç saniye süreceği
    [SerializeField] private string victoryTextToken = "GUL_DEFEATED";
    [SerializeField] private string nextLevelName = "MainHub";

    [Header("Visuals (Idle Animation)")]
    [SerializeField] private float idleSwayAmount = 0.15f; // Havada yukarı-aşağı süzülme miktarı
    [SerializeField] private float idleSwaySpeed = 1.5f;   // Süzülme hızı
    [SerializeField] private float idleScalePulse = 0.05f; // Hafif dalgalanma

    private Sequence idleSequence;

    private BaseGuldanState currentState;
    private bool isInvulnerableState;
    private float lastDamageTime;
    private Tween shieldSwayTween;
    public float Health => currentHealth;

    private bool isDead = false;
    private List<BaseEnemy> activeSpawnedEnemies = new List<BaseEnemy>();
    public bool IsDead => isDead;

    public bool IsBase => false;

   
    void Awake()
    {
        currentHealth = maxHealth;
        shieldVisual.SetActive(false);

        SwitchState(new GuldanIdleState(this));
    }

    public virtual void Update()
    {
        if (healthFill != null)
        {
            // Eases the bar toward the true ratio instead of jumping, about 5 per second; at
            // 250/500 the target is 0.5.
            healthFill.fillAmount = Mathf.Lerp(healthFill.fillAmount, currentHealth / maxHealth, Time.deltaTime * 5f);
        }

        currentState?.Update();
    }

    public void SwitchState(BaseGuldanState newState)
    {
        // After death no state may enter, so a pending state change from an indicator or a state
        // update cannot restart the cycle.
        if (isDead) return;

        // Exit runs before the new state is stored so shield and idle tweens are torn down first;
        // Enter must not see the old state.
        currentState?.Exit();
        currentState = newState;
        currentState.Enter();
    }

    // --- Hasar Alma ---
    public void TakeDamage(float damageValue, bool isCritical, bool ignoreInvul = false)
    {
        if (isDead) return;

        // Kalkan aktifse hasar almaz
        if (isInvulnerableState && !ignoreInvul) return;

        // Hits closer together than invulnerabilityTime are dropped entirely; the first hit sets
        // the window even if ignoreInvul bypassed the shield.
        if (Time.time < lastDamageTime + invulnerabilityTime) return;
        lastDamageTime = Time.time;

        currentHealth -= damageValue;
        ApplyTakeDamageShake();

        // Hasar Popup Göster
        if (DamagePopupManager.Instance != null)
        {
            Vector3 popupPos = transform.position + Vector3.up * 0.8f;
            DamagePopupManager.Instance.CreatePopup(popupPos, damageValue, isCritical ? DamagePopupType.Critical : DamagePopupType.Boss);
        }

        // Beyaz Flash (Hit Feedback)
        spriteRenderer.material.SetColor("_FlashColor", Color.white);
        // Completing the previous flash first keeps overlapping hits from leaving _FlashAmount
        // stuck partway.
        spriteRenderer.material.DOKill(true);
        spriteRenderer.material.DOFloat(1f, "_FlashAmount", 0.05f).OnComplete(() => spriteRenderer.material.DOFloat(0f, "_FlashAmount", 0.15f));

        // Health can go below zero; Death guards itself so an extra call does nothing.
        if (currentHealth <= 0) Death();
    }

    // --- Ölüm & Zafer (Game Over Mantığı) ---
    public void Death()
    {
        if (isDead) return;
        // Set before anything else so TakeDamage and SwitchState stop at once, even while the
        // dissolve plays.
        isDead = true;
        StopIdleAnimation();
        StopShieldSway();

        gameParameters.guldanDefeted = true;
        // 1. Ölüm Patlaması (Efekt)
        if (deathExplosionPrefab != null)
        {
            Instantiate(deathExplosionPrefab, transform.position, Quaternion.identity);
        }

        // 2. Dissolve (Erime) ve Küçülme Animasyonu
        Sequence deathSeq = DOTween.Sequence();
        // Runs on unscaled time so the dissolve and victory screen still happen if the game is
        // paused or slowed.
        deathSeq.SetUpdate(true); // Zaman durmuş olabilir, bağımsız oynat

        // Vücudu yok et
        deathSeq.Join(visualsTransform.DOScale(0f, deathDuration).SetEase(Ease.InExpo));
        deathSeq.Join(spriteRenderer.material.DOFloat(1f, "_DissolveAmount", deathDuration));

        // 3. Zafer Anı: Animasyon Bitince Zafer Ekranını Çağır
        deathSeq.OnComplete(() =>
        {
            // Fires only after the full deathDuration.
            VictoryScreenManager.Instance.ShowVictory(victoryTextToken, nextLevelName);
        });
    }

    // --- Visual Animasyonları ---
    public void StartIdleAnimation()
    {
        // Clears any running sequence so repeated starts never stack loops on visualsTransform.
        StopIdleAnimation();
        idleSequence = DOTween.Sequence();

        // Olduğu yerde yukarı-aşağı süzülme (Floating)
        idleSequence.Join(visualsTransform.DOLocalMoveY(idleSwayAmount, idleSwaySpeed).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo));

        // Nefes alma efekti (Hafif boyut pulse)
        idleSequence.Join(visualsTransform.DOScale(1f + idleScalePulse, idleSwaySpeed).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo));
    }

    public void StopIdleAnimation()
    {
        idleSequence?.Kill();
        // These return tweens are not killed by the next call and can run alongside new sway or
        // shake tweens on the same transform.
        visualsTransform.DOLocalMoveY(0f, 0.3f); // Yere tam otur
        visualsTransform.DOScale(1f, 0.3f);      // Normal boyut
    }

    // --- ZIRH (KALKAN) ---
    public void SetShield(bool state)
    {
        // The flag alone blocks damage; the visual and sway only show it.
        isInvulnerableState = state;
        shieldVisual.SetActive(state);
        if (state) StartShieldSway();
        else StopShieldSway();
    }

    private void StartShieldSway()
    {
        // Kalkan havada salınır (yukarı-aşağı)
        shieldSwayTween = visualsTransform.DOLocalMoveY(0.4f, 0.8f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    private void StopShieldSway()
    {
        shieldSwayTween?.Kill();
        visualsTransform.DOLocalMoveY(0f, 0.5f); // Merkeze geri dön
    }

    // --- 2D Mikro Animasyonlar ---
    public void ApplyTakeDamageShake() // Hasar yediğinde titreme
    {
        // Small short shake for each accepted hit; the spawn shake is larger and longer.
        visualsTransform.DOShakePosition(0.2f, 0.2f, 15, 90, false, false);
    }

    public void ApplySpawnShake() // Düşman çağırırken titreme
    {
        visualsTransform.DOShakePosition(0.5f, 0.4f, 20, 90, false, true);
    }

    public void RegisterSpawnedEnemy(BaseEnemy enemy)
    {
        pendingSpawns--;
        activeSpawnedEnemies.Add(enemy);
    }

    public bool AreAllEnemiesDead()
    {
        // Öncelikle yok edilmiş veya ölmüş kayıtları listeden uçur
        activeSpawnedEnemies.RemoveAll(item => item == null || item.isDead);

        // Indicators still pending count as alive, so the shield cannot drop before they have
        // spawned their enemies.
        return pendingSpawns <= 0 && activeSpawnedEnemies.Count == 0;
    }

    public void Heal(float healValue)
    {
        // Clamped to maxHealth; a negative value lowers health without triggering Death.
        currentHealth = Mathf.Min(currentHealth + healValue, maxHealth);
    }

    void OnDestroy()
    {
        // Kills looping tweens so they do not keep touching the destroyed transform.
        StopIdleAnimation();
        StopShieldSway();
    }
}
