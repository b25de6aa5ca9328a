/*
 * Three states drive the boss in a cycle. Idle waits idleTime with the float animation. Spawn
 * places enemiesToSpawnCount indicators at random points within spawnRadius and goes straight to
 * Shielded. Shielded keeps the shield on until AreAllEnemiesDead reports no pending indicators and
 * no live spawned enemies, then returns to Idle. Each transition goes through SwitchState, which
 * runs the old state's Exit before the new state's Enter.
 */
using UnityEngine;
using DG.Tweening;
using Lean.Pool;
using Random = UnityEngine.Random;

// ==========================================
// 1. BEKLEME DURUMU
// ==========================================
public class GuldanIdleState : BaseGuldanState
{
    private float timer;
    public GuldanIdleState(GuldanBoss boss) : base(boss) { }

    public override void Enter()
    {
        timer = boss.idleTime;
        boss.StartIdleAnimation(); // Boss üzerinden başlatılıyor
    }

    public override void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0) boss.SwitchState(new GuldanSpawnState(boss));
    }

    public override void Exit()
    {
        boss.StopIdleAnimation(); // Boss üzerinden durduruluyor
    }
}

// ==========================================
// 2. ZIRHLI DURUM (SHIELDED)
// ==========================================
public class GuldanShieldedState : BaseGuldanState
{
    public GuldanShieldedState(GuldanBoss boss) : base(boss) { }

    public override void Enter()
    {
        boss.SetShield(true);
    }

    public override void Update()
    {
        // The check runs only on frames whose count is a multiple of 20, so the shield can outlast
        // the last kill by up to 19 frames.
        if (Time.frameCount % 20 == 0 && boss.AreAllEnemiesDead())
        {
            boss.SwitchState(new GuldanIdleState(boss));
        }
    }

    public override void Exit()
    {
        boss.SetShield(false);
    }
}

// ==========================================
// 3. TOHUMLAMA (SPAWN) DURUMU
// ==========================================
public class GuldanSpawnState : BaseGuldanState
{
    public GuldanSpawnState(GuldanBoss boss) : base(boss) { }

    public override void Enter()
    {
        boss.ApplySpawnShake();

        for (int i = 0; i < boss.enemiesToSpawnCount; i++)
        {
            SpawnOneIndicator();
        }

        // Indicators have not spawned enemies yet; each one counts as pending until it has, so the
        // shield holds through the wait.
        boss.SwitchState(new GuldanShieldedState(boss));
    }

    private void SpawnOneIndicator()
    {
        Vector2 spawnPos = (Vector2)boss.transform.position + Random.insideUnitCircle * boss.spawnRadius;

        // Indicator'a doğrudan düşman prefab'ı veriyoruz.
        GameObject indicator = LeanPool.Spawn(boss.spawnIndicatorPrefab, spawnPos, Quaternion.identity);
        // Raised here, before the indicator finishes shrinking, so the count is already positive
        // when Enter switches to Shielded.
        boss.pendingSpawns++;
        GameObject randomEnemy = boss.enemyPrefabs[Random.Range(0, boss.enemyPrefabs.Count)];

        indicator.GetComponent<SpawnIndicator>().Setup(randomEnemy, boss, boss.indicatorShrinkTime);
    }

    public override void Update() { }
}
