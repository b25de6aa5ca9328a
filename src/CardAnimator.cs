/*
 * Animates a UI card with a looping idle sway and bob, and scales it up while the pointer is over
 * it. Awake records the rest scale and local position once, and OnEnable restores both before
 * rebuilding the idle sequence, so a card re-enabled mid-tween starts from its rest pose.
 * OnDisable and OnDestroy kill the sequence and any tween on the transform. Every tween runs on
 * unscaled time, so cards keep moving while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CardAnimator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Idle Animation")]
    [SerializeField] private float idleRotationAngle = 2f;
    [SerializeField] private float idleSpeed = 2f;
    [SerializeField] private float idleMoveAmount = 10f;

    [Header("Hover Animation")]
    [SerializeField] private float hoverScale = 1.1f;
    [SerializeField] private float hoverDuration = 0.2f;

    private Sequence idleSequence;
    private Vector3 originalScale;
    private Vector3 startPosition;

    private void Awake()
    {
        originalScale = transform.localScale;
        startPosition = transform.localPosition;
    }

    private void OnEnable()
    {
     
        transform.localScale = originalScale;
        transform.localPosition = startPosition;

        StartIdleAnimation();
    }

    private void OnDisable()
    {
        idleSequence?.Kill();
        // Kill any hover scale tweens too
        transform.DOKill();
    }

    private void StartIdleAnimation()
    {
        if (idleSequence != null) idleSequence.Kill();

        // Each card gets its own pace from 0.8 to 1.2 times idleSpeed; with idleSpeed 2 one
        // half-swing lasts between 1.6 and 2.4 seconds.
        float randomizedSpeed = idleSpeed * Random.Range(0.8f, 1.2f);

        idleSequence = DOTween.Sequence();

        // We use startPosition.y here so the card always stays centered 
        // to the slot it was spawned in.
        idleSequence.Join(transform.DOLocalRotate(new Vector3(0, 0, idleRotationAngle), randomizedSpeed, RotateMode.Fast)
            .SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo));

        // The bob is 1.1 times slower than the tilt, so the sequence cycle is set by the bob: at
        // speed 2 the tilt takes 4 s out and back and the bob 4.4 s.
        idleSequence.Join(transform.DOLocalMoveY(startPosition.y + idleMoveAmount, randomizedSpeed * 1.1f)
            .SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo));

        idleSequence.SetLoops(-1, LoopType.Restart);
        idleSequence.SetUpdate(true);

        // Jumping to a random point in the first cycle and playing keeps cards spawned together
        // from swaying in step.
        idleSequence.Goto(Random.Range(0f, randomizedSpeed * 2f), true);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {


        // Scales from whatever the current scale is, so entering mid-exit picks up smoothly;
        // OutBack overshoots before settling at, for example, 1.1 times the rest scale.
        transform.DOScale(originalScale * hoverScale, hoverDuration).SetEase(Ease.OutBack).SetUpdate(true);
        FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/UI/Cards/CardHover");
    }

    public void OnPointerExit(PointerEventData eventData)
    {


        transform.DOScale(originalScale, hoverDuration).SetEase(Ease.InSine).SetUpdate(true);
    }

    private void OnDestroy()
    {
        idleSequence?.Kill();
        transform.DOKill();
    }
}
