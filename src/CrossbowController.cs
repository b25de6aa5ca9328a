using Lean.Pool;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Stays where the scene puts it and faces the mouse. Holding attack charges a bolt over
/// timeToCharge and releasing fires it: more charge gives more damage and pierce, and a full
/// charge gives a heavy bolt that knocks enemies back.
/// </summary>
public class CrossbowController : MonoBehaviour
{
    [SerializeField] private CrossbowData crossbowData;
    [SerializeField] private InputActionReference attackAction;

    private bool isCharging;
    private float charge;
    private Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
    }

    void Update()
    {
        AimAtMouse();

        // Charge runs from 0 to 1 over timeToCharge and stays at 1 while attack is held longer.
        if (isCharging) charge = Mathf.Min(charge + Time.deltaTime / crossbowData.timeToCharge, 1f);
    }

    private void AimAtMouse()
    {
        // Depth equal to the camera's distance puts the point on the z = 0 plane for a camera
        // facing +z.
        Vector3 mousePosition = Input.mousePosition;
        mousePosition.z = -mainCamera.transform.position.z;
        Vector3 targetPos = mainCamera.ScreenToWorldPoint(mousePosition);

        // The angle turns the crossbow's right axis, along which its bolts fly, toward the mouse.
        Vector2 lookDirection = targetPos - transform.position;
        float angle = Mathf.Atan2(lookDirection.y, lookDirection.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    private void OnAttackStarted(InputAction.CallbackContext context)
    {
        isCharging = true;
        charge = 0f;
    }

    private void OnAttackCanceled(InputAction.CallbackContext context)
    {
        // A release with no charge behind it fires nothing.
        if (!isCharging) return;
        isCharging = false;
        Shoot();
    }

    private void Shoot()
    {
        GameObject arrow = LeanPool.Spawn(crossbowData.arrowPrefab, transform.position, transform.rotation);
        // Pierce rounds to the nearest whole target, e.g. half charge with a maximum of 5 gives 2.
        arrow.GetComponent<CrossbowArrow>().Setup(
            Mathf.Lerp(crossbowData.minDamage, crossbowData.maxDamage, charge),
            crossbowData.arrowSpeed,
            crossbowData.arrowSize,
            Mathf.RoundToInt(charge * crossbowData.maxPierceCount),
            charge >= 1f,
            crossbowData.heavyKnockbackForce,
            crossbowData.heavyKnockbackDuration);
    }

    private void OnEnable()
    {
        // The handlers added here are removed in OnDisable, so a crossbow disabled by the pause
        // ignores attack input until it is enabled again.
        attackAction.action.Enable();
        attackAction.action.started += OnAttackStarted;
        attackAction.action.canceled += OnAttackCanceled;
    }

    private void OnDisable()
    {
        // Dropped first, because disabling the action cancels a press still held, and that
        // release must not fire a bolt.
        isCharging = false;
        attackAction.action.Disable();
        attackAction.action.started -= OnAttackStarted;
        attackAction.action.canceled -= OnAttackCanceled;
    }
}
