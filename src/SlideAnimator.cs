/*
 * Plays a two-slide scripted sequence on unscaled time. Start hides both slides, buttons and texts
 * and records the icon position. StartScriptSlides plays a sound, fades in slide 1, types its text
 * and reveals a button whose click runs TransitionToSlide2. That routine swaps to slide 2, types
 * the guldan text while shaking the icon, types the final text and reveals the second button, and
 * FinalExit fades the whole container out. Each step waits for the previous tween inside a
 * coroutine.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;
using System.Collections;
using FMODUnity;

public class SlideAnimator : MonoBehaviour
{
    [Header("General Settings")]
    [SerializeField] private CanvasGroup mainContainerGroup;
    [SerializeField] private float fadeDuration = 0.8f;
    [SerializeField] private float typingSpeed = 0.05f;

    [Header("Slide 1")]
    [SerializeField] private CanvasGroup slide1Group;
    [SerializeField] private TextMeshProUGUI text1;
    [SerializeField] private string textToken1;
    [SerializeField] private CanvasGroup button1Group;
    [SerializeField] private Button nextButton1;

    [Header("Slide 2")]
    [SerializeField] private CanvasGroup slide2Group;
    [SerializeField] private Transform guldanIcon;
    [SerializeField] private TextMeshProUGUI guldanText;
    [SerializeField] private string guldanToken;
    [SerializeField] private TextMeshProUGUI finalText;
    [SerializeField] private string finalToken;
    [SerializeField] private CanvasGroup button2Group;
    [SerializeField] private Button nextButton2;

    private Vector3 guldanStartPos;

    void Start()
    {
        // The container stays visible while every child starts at zero alpha, so nothing shows
        // until a slide fades in.
        mainContainerGroup.alpha = 1;
        slide1Group.alpha = 0;
        slide2Group.alpha = 0;
        button1Group.alpha = 0;
        button2Group.alpha = 0;
        // Both buttons stay unclickable until their slide's text has finished typing.
        button1Group.interactable = false;
        button2Group.interactable = false;
        text1.text = "";
        guldanText.text = "";
        finalText.text = "";
        // Saved so the icon can be snapped back after the shake, which can leave it off its spot.
        guldanStartPos = guldanIcon.localPosition;
    }

    public void StartScriptSlides()
    {
        StartCoroutine(Slide1Routine());
    }

    private IEnumerator Slide1Routine()
    {
        RuntimeManager.PlayOneShot("event:/SFX/UI/UI_HeroDeath");

        yield return slide1Group.DOFade(1, fadeDuration).SetUpdate(true).WaitForCompletion();

        string fullText = LeanLocalization.GetTranslationText(textToken1, null, true);
        yield return StartTypewriter(text1, fullText);

        button1Group.DOFade(1, fadeDuration).SetUpdate(true);
        button1Group.interactable = true;

        // The click handler is attached only after the text is typed, so this button cannot start
        // slide 2 earlier.
        nextButton1.onClick.AddListener(() => StartCoroutine(TransitionToSlide2()));
    }

    /// <summary>
    /// Entry point that runs the slide 2 transition directly, without the slide 1 button.
    /// </summary>
    public void StartSlide2()
    {
        StartCoroutine(TransitionToSlide2());
    }

    private IEnumerator TransitionToSlide2()
    {
        // Slide 2 is activated while its alpha is still 0 from Start, so it stays hidden until its
        // own fade.
        slide2Group.gameObject.SetActive(true);
        // Disabled at once so further clicks during the fade do not start a second transition.
        button1Group.interactable = false;

        // Fade out Slide 1
        yield return slide1Group.DOFade(0, fadeDuration).SetUpdate(true).WaitForCompletion();
        slide1Group.gameObject.SetActive(false);

        // Fade in Slide 2 container
        yield return slide2Group.DOFade(1, fadeDuration).SetUpdate(true).WaitForCompletion();

        // Gulldan Text with shake
        string guldanFullText = LeanLocalization.GetTranslationText(guldanToken, null, true);
        // The 100 s duration just has to outlast the typing; the shake is killed as soon as typing
        // ends.
        Tween shakeTween = guldanIcon.DOShakePosition(100, strength: 5f, vibrato: 10, fadeOut: true).SetUpdate(true);
        yield return StartTypewriter(guldanText, guldanFullText);
        shakeTween.Kill();
        guldanIcon.localPosition = guldanStartPos;

        // Final Text
        string finalFullText = LeanLocalization.GetTranslationText(finalToken, null, true);
        yield return StartTypewriter(finalText, finalFullText);
        // As on slide 1, the button fades in while it is made clickable straight away.
        button2Group.DOFade(1, fadeDuration).SetUpdate(true);
        button2Group.interactable = true;
    }

    public void FinalExit()
    {
        button2Group.interactable = false;

        // Deactivating the object after the fade also stops any coroutine still running on it.
        mainContainerGroup.DOFade(0, fadeDuration).SetUpdate(true)
            .OnComplete(() => gameObject.SetActive(false));
    }

    /// <summary>
    /// Yields the tween's WaitForCompletion, so callers that yield this routine resume only after
    /// the last character appears. An empty string gives a zero-length tween and leaves the label
    /// blank; charCount never exceeds the text length, so Substring stays in range.
    /// </summary>
    private IEnumerator StartTypewriter(TextMeshProUGUI targetLabel, string fullText)
    {
        targetLabel.text = "";
        int charCount = 0;

        yield return DOTween.To(() => charCount, x => charCount = x, fullText.Length, fullText.Length * typingSpeed)
            .SetEase(Ease.Linear)
            .SetUpdate(true)
            .OnUpdate(() => targetLabel.text = fullText.Substring(0, charCount))
            .WaitForCompletion();
    }
}
