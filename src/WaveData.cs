/*
 * One wave's enemy prefab pool, total enemy count, base spawn rate and a curve that varies that
 * rate over the wave.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewWave", menuName = "Wave System/WaveData")]
public class WaveData : ScriptableObject
{
    [Header("Enemy Pool")]
    public GameObject[] possibleEnemies; 
    
    [Header("Settings")]
    public int totalEnemyCount; 
    public float baseSpawnRate = 2f;
    
    [Header("Dynamic Difficulty")]
    [Tooltip("X: Прогресс волны (0 to 1)\nY: Множитель скорости спавна")]
    public AnimationCurve spawnRateCurve = AnimationCurve.Linear(0, 1, 1, 1);
}
