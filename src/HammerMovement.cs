/*
 * Pins the object each frame to the mouse's world position plus a knockback offset that decays
 * back to zero, and hides the system cursor. A looping idle bob and scale pulse on the visuals can
 * be started and stopped, but this class never starts it itself.
 */
using DG.Tweening;
using UnityEngine;

public class HammerMovement : MonoBehaviour
{
    [Header("Visuals (Idle Animation)")]
    [SerializeField] private Transform visualsTransform;
    [SerializeField] private float idleSwayAmount = 0.15f;
    [SerializeField] private float idleSwaySpeed = 1.5f;
    [SerializeField] private float idleScalePulse = 0.05f;

    [Header("Knockback")]
    [SerializeField] private float knockbackRecoverySpeed = 10f;

    private Sequence idleSequence;
    private Vector2 knockbackOffset;
    private Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
        Cursor.visible = false;
    }

    void Update()
    {
        HandleMovement();
    }

    private void HandleMovement()
    {
        Vector3 mousePosition = Input.mousePosition;
        // Setting z to the camera's negated z makes ScreenToWorldPoint return a point on the z = 0
        // plane for a camera on the z axis looking forward.
        mousePosition.z = -mainCamera.transform.position.z;
        Vector3 targetPos = mainCamera.ScreenToWorldPoint(mousePosition);

        transform.position = targetPos + (Vector3)knockbackOffset;

        // Exponential decay: with recovery speed 10 at 60 fps, the offset shrinks by about a sixth
        // each frame.
        knockbackOffset = Vector2.Lerp(knockbackOffset, Vector2.zero, Time.deltaTime * knockbackRecoverySpeed);
    }

    public void ApplyCursorKnockback(Vector2 direction, float force)
    {
        knockbackOffset += direction.normalized * force;
    }

    public void StartIdleAnimation()
    {
        // Kills any running sequence first, so repeated calls do not stack loops.
        StopIdleAnimation();
        idleSequence = DOTween.Sequence();
        idleSequence.Join(visualsTransform.DOLocalMoveY(idleSwayAmount, idleSwaySpeed).SetEase(Ease.InOutSine).SetLoops(int.MaxValue, LoopType.Yoyo));
        idleSequence.Join(visualsTransform.DOScale(1f + idleScalePulse, idleSwaySpeed).SetEase(Ease.InOutSine).SetLoops(int.MaxValue, LoopType.Yoyo));
    }

    public void StopIdleAnimation()
    {
        idleSequence?.Kill();
        visualsTransform.DOLocalMoveY(0f, 0.3f);
        visualsTransform.DOScale(1f, 0.3f);
    }
}
