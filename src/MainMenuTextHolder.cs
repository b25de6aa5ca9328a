/*
 * Types a localized menu line into menuText one character at a time once
 * gameParameters.guldanDefeted is set, and blanks the label otherwise.
 */
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;

public class MainMenuTextHolder : MonoBehaviour
{
    [SerializeField] private GameParameters gameParameters;
    [SerializeField] private TextMeshProUGUI menuText;
    [SerializeField] private string menuTextToken;
    [SerializeField] private float typingSpeed;
    void Start()
    {
        if (!gameParameters.guldanDefeted)
        {
            menuText.text = "";
            return;
        }
        string fullText = LeanLocalization.GetTranslationText(menuTextToken, null, true);
        int charCount = 0;
        // Tweens charCount linearly up to the text length over length times typingSpeed, e.g. 40
        // characters at 0.05 take 2 s, on unscaled time.
        DOTween.To(() => charCount, x => charCount = x, fullText.Length, fullText.Length*typingSpeed)
            .SetEase(Ease.Linear)
            .SetUpdate(true).OnUpdate(() => menuText.text = fullText.Substring(0, charCount));
    }
}
