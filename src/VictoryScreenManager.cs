/*
 * Shows a victory screen in stages. A localized title is typed out character by character, then a
 * black overlay fades in, then the game is paused and a button pops up that unpauses and loads
 * scene 0. Each stage starts from the previous tween's OnComplete, and every tween runs on
 * unscaled time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class VictoryScreenManager : MonoBehaviour
{
    public static VictoryScreenManager Instance;

    [Header("UI References")]
    [SerializeField] private GameObject victoryPanel;
    [SerializeField] private CanvasGroup blackOverlay;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Button nextLevelButton;
    
    [SerializeField] private float typingSpeed = 0.05f; // Скорость печати (сек/букву)
    
    private string sceneName;

    void Awake()
    {
        Instance = this;
        // Вырубаем всё в начале
        victoryPanel.SetActive(false);
        blackOverlay.alpha = 0;
        nextLevelButton.gameObject.SetActive(false);
    }

    public void ShowVictory(string textToken, string targetScene)
    {
        sceneName = targetScene;
        victoryPanel.SetActive(true);
        titleText.text = "";
        blackOverlay.alpha = 0;
        
        // Получаем текст из локализации
        string fullText = LeanLocalization.GetTranslationText(textToken);
        StartTypewriter(fullText);
    }
    
    private void StartTypewriter(string fullText)
    {
        // An int is tweened from 0 to the text length over Length × typingSpeed seconds, which
        // reveals one more character about every typingSpeed seconds: 40 characters at 0.05 take 2
        // s.
        int charCount = 0;
        
        // Анимация: переменная charCount плавно идет от 0 до длины текста
        DOTween.To(() => charCount, x => charCount = x, fullText.Length, fullText.Length * typingSpeed)
            .SetEase(Ease.Linear)
            .SetUpdate(true) // Игнорируем паузу Timescale, т.к. мы сейчас на паузе
            .OnUpdate(() => 
            {
                // Показываем часть строки
                titleText.text = fullText.Substring(0, charCount);
            })
            // Когда текст дописан -> запускаем фон
            .OnComplete(() => FadeInBackground());
    }

    private void FadeInBackground()
    {
        // Pause is called only once the overlay is fully black, and ShowButton calls it again.
        blackOverlay.DOFade(1, 1.5f)
            .SetUpdate(true)
            .OnComplete(() => 
            {
                // После затемнения включаем паузу и кнопку
                GameProcessManager.Instance.Pause();
                ShowButton();
            });
    }

    private void ShowButton()
    {
        nextLevelButton.gameObject.SetActive(true);
        nextLevelButton.transform.localScale = Vector3.zero;
        nextLevelButton.transform.DOScale(1, 1).SetEase(Ease.OutBack).SetUpdate(true);

        // Clearing the listeners first keeps repeated ShowButton calls from stacking several load
        // handlers on one click.
        nextLevelButton.onClick.RemoveAllListeners();
        GameProcessManager.Instance.Pause();
        nextLevelButton.onClick.AddListener(() => 
        {
            GameProcessManager.Instance.UnPause(); // Снимаем паузу перед выходом
            SceneLoader.Instance.LoadSceneAsync(0); // 0 = Меню
        });
    }
}
