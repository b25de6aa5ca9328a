/*
 * Each frame picks the nearest tagged object within lookRadius whose BaseEnemy, if it has one, is
 * not dead. Every eye then turns toward that target in world space, and with no target the eyes
 * ease back to their rest local rotation.
 */
using UnityEngine;

public class SwordEyesLook : MonoBehaviour
{

    [Header("Settings")]
    [SerializeField] private Transform[] eyes;
    [SerializeField] private float rotationSpeed = 5f;
    [SerializeField] private string enemyTag = "Enemy";
    [SerializeField] private float lookRadius = 10f;
     
    private Transform currentTarget = null;

    void Update()
    {
        FindNearestEnemy();

        if (currentTarget != null)
        {
            LookAtTarget();
        }
        else
        {
            ResetEyesRotation();
        }
    }

    private void FindNearestEnemy()
    {
        // Scans every object with the tag on each frame; tagged objects without a BaseEnemy still
        // count as targets.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(enemyTag);
        float closestDistance = Mathf.Infinity;
        Transform nearestEnemyTransform = null;


        foreach (GameObject enemyObj in enemies)
        {

            BaseEnemy enemyScript = enemyObj.GetComponent<BaseEnemy>();


            if (enemyScript != null && enemyScript.isDead) continue;

            float distance = Vector2.Distance(transform.position, enemyObj.transform.position);

            // Strict less-than keeps the first of equally distant enemies, and anything beyond
            // lookRadius is skipped.
            if (distance < closestDistance && distance <= lookRadius)
            {

                    closestDistance = distance;
                    nearestEnemyTransform = enemyObj.transform;
            }
        }

        currentTarget = nearestEnemyTransform;
    }

    private void LookAtTarget()
    {
        foreach (Transform eye in eyes)
        {
            if (eye == null) continue;

            Vector2 lookDirection = currentTarget.position - eye.position;

            // Angle of the direction from the eye: a target up and to the right at equal offsets
            // gives 45 degrees.
            float angle = Mathf.Atan2(lookDirection.y, lookDirection.x) * Mathf.Rad2Deg;

            Quaternion targetRotation = Quaternion.Euler(0, 0, angle);

            // Lerp by deltaTime × rotationSpeed eases toward the target: with speed 5 at 60 fps,
            // each frame closes about 8% of the remaining turn.
            eye.rotation = Quaternion.Lerp(eye.rotation, targetRotation, Time.deltaTime * rotationSpeed);
        }
    }

    private void ResetEyesRotation()
    {
        foreach (Transform eye in eyes)
        {
            if (eye == null) continue;

            eye.localRotation = Quaternion.Lerp(eye.localRotation, Quaternion.identity, Time.deltaTime * rotationSpeed);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, lookRadius);
    }
}
