using UnityEngine;
using DG.Tweening;
using Lean.Pool;

/// <summary>
/// Pooled warning marker: shrinks away, then turns into one enemy and returns itself to the pool.
/// </summary>
public class SpawnIndicator : MonoBehaviour
{
    [SerializeField] private float shrinkDuration = 1f;
    private GameObject enemyToSpawn;
    private GuldanBoss bossRef;

    public void Setup(GameObject enemyPrefab, GuldanBoss boss, float duration)
    {
        enemyToSpawn = enemyPrefab;
        bossRef = boss;
        // Overrides the serialized duration with the boss value each time it is reused.
        this.shrinkDuration = duration;

        // Pooled instances come back at scale 0 after the last shrink, so the scale is reset
        // before tweening.
        transform.localScale = Vector3.one;

        transform.DOScale(0f, shrinkDuration)
                 .SetEase(Ease.InBack)
                 .OnComplete(SpawnEnemy);
    }

    private void SpawnEnemy()
    {
        GameObject spawnedGO = LeanPool.Spawn(enemyToSpawn, transform.position, Quaternion.identity);

        // Boss'a kimin hayatta olduğunu bilmesi için kaydediyoruz
        BaseEnemy spawnedEnemy = spawnedGO.GetComponent<BaseEnemy>();
        // Registered even without BaseEnemy, so the boss stops counting this indicator as pending;
        // the null is pruned as dead at once, so such prefabs cannot hold the shield up.
        bossRef.RegisterSpawnedEnemy(spawnedEnemy);

        LeanPool.Despawn(gameObject);
    }
}
