/*
 * Gives a placed weapon the same looping idle tilt and bob as the cards, without hover or
 * resetting. Awake records the local position and Start builds one unscaled, endlessly repeating
 * sequence that begins at a random point.
 */
using DG.Tweening;
using UnityEngine;

public class WeaponAnimator : MonoBehaviour
{
    [Header("Idle Animation")]
    [SerializeField] private float idleRotationAngle = 2f;
    [SerializeField] private float idleSpeed = 2f;
    [SerializeField] private float idleMoveAmount = 10f;
    
    private Sequence idleSequence;
    private Vector3 startPosition;
    

    private void Awake()
    {
        startPosition = transform.localPosition;
    }

    void Start()
    {
        StartIdleAnimation();
    }
    private void StartIdleAnimation()
    {
        if (idleSequence != null) idleSequence.Kill();

        // Randomizes the pace to 0.8 to 1.2 times idleSpeed so neighbouring weapons drift apart.
        float randomizedSpeed = idleSpeed * Random.Range(0.8f, 1.2f);
        
        idleSequence = DOTween.Sequence();

        // We use startPosition.y here so the weapon always stays centered 
        // to the spot it was placed in.
        idleSequence.Join(transform.DOLocalRotate(new Vector3(0, 0, idleRotationAngle), randomizedSpeed, RotateMode.Fast)
            .SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo));

        // The bob lasts 1.1 times the tilt, so it sets the cycle length; at speed 2 that is 4.4 s.
        idleSequence.Join(transform.DOLocalMoveY(startPosition.y + idleMoveAmount, randomizedSpeed * 1.1f)
            .SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo));

        // Infinite restarts on unscaled time keep the motion going while the game is paused.
        idleSequence.SetLoops(-1, LoopType.Restart);
        idleSequence.SetUpdate(true);

        // A random start point in the first cycle desynchronizes weapons created together.
        idleSequence.Goto(Random.Range(0f, randomizedSpeed * 2f), true);
    }
}
