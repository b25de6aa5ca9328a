/*
 * Runs the level's waves in order from a single coroutine. For each wave it shows a localized
 * "wave X of Y" banner, waits, and spawns that wave's enemy count at random spawn points with gaps
 * shaped by a curve. It then waits for the death counter to reach zero before moving on. The
 * counter is lowered by BaseEnemy.OnEnemyDeath, which is subscribed only while the component is
 * enabled. After the last wave it plays the win sound and message and loads the next scene in
 * build order 2.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Pool;
using DG.Tweening;
using FMODUnity;
using TMPro;
using Lean.Localization;

public class WaveManager : MonoBehaviour
{
    // --- НАСТРОЙКИ ---
    [Header("Wave Configuration")]
    [SerializeField] private List<WaveData> waves;
    [SerializeField] private float timeBetweenWaves = 4f;
    [SerializeField] private Transform[] spawnPoints;
    [Header("Localization Tokens")]
    [SerializeField] private string waveToken = "WAVE_INFO"; // Токен для текста волны
    [SerializeField] private string victoryToken = "VICTORY_MESSAGE";

    [Header("UI (TextMeshPro)")]
    [SerializeField] private TextMeshProUGUI waveDisplayText;
    [SerializeField] private CanvasGroup uiGroup;

    // --- ВНУТРЕННЯЯ ЛОГИКА ---
    private int currentWaveIndex = 0;
    private int enemiesToSpawn;
    /// <summary>
    /// Set to the wave's enemy count at the start of each wave and lowered by one per death event;
    /// any death raised during the wave counts, whichever wave the enemy came from.
    /// </summary>
    private int enemiesRemaining;
    public static WaveManager Instance;

    private void OnEnable()
    {
        BaseEnemy.OnEnemyDeath += HandleEnemyDeath;
    }

    private void OnDisable()
    {
        BaseEnemy.OnEnemyDeath -= HandleEnemyDeath;
    }

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (waves.Count > 0 && spawnPoints.Length > 0)
        {
            StartCoroutine(WaveRoutine());
        }
        else
        {
            Debug.LogError("WaveManager: Проверьте, заполнены ли Волны и Точки спавна!");
        }
    }

    IEnumerator WaveRoutine()
    {
        while (currentWaveIndex < waves.Count)
        {
            WaveData currentWave = waves[currentWaveIndex];
            enemiesToSpawn = currentWave.totalEnemyCount;
            enemiesRemaining = enemiesToSpawn;
            
            // Обновляем UI: Волна X из Y
            UpdateUI(); 
            ShowWaveUI();
            
            yield return new WaitForSeconds(timeBetweenWaves);

            for (int i = 0; i < enemiesToSpawn; i++)
            {
                SpawnRandomEnemy(currentWave);
                // progress runs from 0 for the first spawn up to (n-1)/n for the last and never
                // reaches 1.
                float progress = (float)i / enemiesToSpawn;
                float t = currentWave.spawnRateCurve.Evaluate(progress);
                // The floor bounds the gap when the curve reaches zero: at a baseSpawnRate of 2
                // the longest gap is 1 / (2 × 0.01) = 50 s.
                if (t <= 0.01f)
                {
                    t = 0.01f;
                }
                float currentRate = currentWave.baseSpawnRate * t;
                // The curve scales the rate: at a baseSpawnRate of 2, a curve value of 1.0 gives a
                // 0.5 s gap and 0.5 gives 1 s.
                float delay = 1f / currentRate;
                yield return new WaitForSeconds(delay);
            }

            // Polls once per frame; the > 0 test also lets the loop end if the counter drops below
            // zero.
            while (enemiesRemaining > 0)
            {
                yield return null;
            }
            
            // Начинаем ожидание след. волны
            currentWaveIndex++;
            if (currentWaveIndex < waves.Count)
            {
                RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/SFX_StartWave");
                yield return new WaitForSeconds(1f);
            }
        }
            Victory();
            
            // Captured now, while this scene is active, rather than inside the delayed callback.
            int nextScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1;

            DOVirtual.DelayedCall(2.5f, () => 
            {
                SceneLoader.Instance.LoadSceneAsync(nextScene);
            });
    }

    void SpawnRandomEnemy(WaveData data)
    {
        if (data.possibleEnemies.Length == 0) return;

        int randomType = Random.Range(0, data.possibleEnemies.Length);
        GameObject prefab = data.possibleEnemies[randomType];
        int randomPoint = Random.Range(0, spawnPoints.Length);
        Transform spawnPoint = spawnPoints[randomPoint];

        LeanPool.Spawn(prefab, spawnPoint.position, Quaternion.identity);
    }

    private void HandleEnemyDeath()
    {
        enemiesRemaining--;
    }

    private void UpdateUI()
    {
        if (waveDisplayText != null)
        {
            // Берем перевод и вставляем цифры
            string template = LeanLocalization.GetTranslationText(waveToken);
            waveDisplayText.text = string.Format(template, currentWaveIndex + 1, waves.Count);
        }
    }

    private void ShowWaveUI()
    {
        if (uiGroup == null) return;

        uiGroup.alpha = 0;
        
        uiGroup.DOFade(1, 0.5f);
        waveDisplayText.transform.localScale = Vector3.zero;
        waveDisplayText.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);

        // The delay makes the fade-out end as the wait before spawning ends: with timeBetweenWaves
        // at 4 s, the fade starts at 3.5 s and finishes at 4 s.
        uiGroup.DOFade(0, 0.5f)
            .SetDelay(timeBetweenWaves - 0.5f);   
    }

    public void Victory() // Убедитесь, что она public, если зовете извне
    {
        RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/SFX_Win");
        waveDisplayText.text = LeanLocalization.GetTranslationText(victoryToken);
        uiGroup.DOFade(1, 0.5f);
        waveDisplayText.transform.localScale = Vector3.zero;
        waveDisplayText.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);

        waveDisplayText.transform.DOPunchScale(Vector3.one * 0.3f, 1f, 5, 1f)
            .SetDelay(0.5f);
    }
}
