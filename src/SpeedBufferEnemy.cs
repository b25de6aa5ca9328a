using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/// <summary>
/// Enemy that speeds up every other enabled agent inside buffRange and returns each one to its
/// saved speed once it leaves or the buffer dies.
/// </summary>
public class SpeedBufferEnemy : BaseEnemy
{
    [Header("Buffer Settings")]
    [SerializeField] private float buffRange = 5f;
    [SerializeField] private float speedMultiplier = 1.5f;
    [SerializeField] private LayerMask enemyLayer;

    // Словарь для хранения баффнутых созданий: Агент -> его исходная скорость
    private Dictionary<NavMeshAgent, float> buffedAgents = new Dictionary<NavMeshAgent, float>();

    protected override void Update()
    {
        // Основная логика BaseEnemy (например, преследование)
        base.Update();

        // Логика баффа — выносим в отдельный метод для порядка
        // A dead buffer buffs no more, or its death animation would speed its neighbours up again.
        if (!isDead) UpdateBuffArea();
    }

    private void UpdateBuffArea()
    {
        // 1. Ищем всех врагов в радиусе действия баффера
        Collider2D[] enemiesInRange = Physics2D.OverlapCircleAll(transform.position, buffRange, enemyLayer);

        HashSet<NavMeshAgent> currentAgentsInRange = new HashSet<NavMeshAgent>();

        foreach (var col in enemiesInRange)
        {
            if (col.gameObject == gameObject) continue;

            NavMeshAgent agent = col.GetComponent<NavMeshAgent>();

            // Disabled agents, such as ones in the middle of a kamikaze push, are skipped and
            // therefore lose any buff they had this frame.
            if (agent != null && agent.enabled)
            {
                currentAgentsInRange.Add(agent);

                // Если создание еще не баффнуто — применяем ускорение
                if (!buffedAgents.ContainsKey(agent))
                {
                    // The enemy's own Speed is saved, since an overlapping buffer may already have
                    // raised the current one.
                    buffedAgents.Add(agent, agent.GetComponent<BaseEnemy>().Speed);
                    // Ускоряем
                    agent.speed *= speedMultiplier;
                }
            }
        }

        // 2. Проверяем, вышли ли создания из зоны
        List<NavMeshAgent> agentsToRemove = new List<NavMeshAgent>();

        foreach (var pair in buffedAgents)
        {
            // Если агент "потерялся" (уничтожен или вышел из радиуса)
            if (pair.Key == null || !currentAgentsInRange.Contains(pair.Key))
            {
                if (pair.Key != null)
                    pair.Key.speed = pair.Value; // Возвращаем сохраненную скорость

                agentsToRemove.Add(pair.Key);
            }
        }

        // Чистим утекшие или вышедшие ссылки из словаря
        foreach (var agent in agentsToRemove)
        {
            buffedAgents.Remove(agent);
        }
    }

    // Снимаем баф со всех при смерти самого баффера
    public override void Death()
    {
        base.Death();
        // Buffs are removed after the base death runs, so agents keep the faster speed until that
        // has finished.
        RemoveAllBuffs();
    }

    private void RemoveAllBuffs()
    {
        foreach (var pair in buffedAgents)
        {
            if (pair.Key != null)
                pair.Key.speed = pair.Value;
        }
        buffedAgents.Clear();
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, buffRange);

        // Отображение зоны активации до порталов (чтобы было удобно настраивать в инспекторе)
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere((Vector2)transform.position + (Vector2)transform.TransformDirection(attackOffset), attackRange);
    }
}
