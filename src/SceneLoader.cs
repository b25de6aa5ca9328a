/*
 * Runs the animated scene transition and persists across loads; a second instance destroys itself.
 * Each weapon type has a set of UI pieces whose resting anchored positions are recorded once at
 * startup. Those pieces are then moved off-screen. A load picks the set matching the configured
 * weapon type, slides its pieces in, and loads the scene asynchronously. After a short real-time
 * pause it slides them out and releases input. Every tween and the wait use unscaled time, so a
 * transition works while the time scale is 0.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader Instance;

    [System.Serializable]
    public class WeaponTransitionSet
    {
        public CurrentWeaponType weaponType;
        public GameObject container;
        public List<RectTransform> bottomObjects;
        public List<RectTransform> topObjects;

        /// <summary>
        /// These lists are filled in the same order as the object lists, so index i pairs with
        /// object i; every in and out target is computed from them.
        /// </summary>
        [HideInInspector] public List<Vector2> bottomInitialPos = new List<Vector2>();
        [HideInInspector] public List<Vector2> topInitialPos = new List<Vector2>();
    }

    [Header("Weapon Config")]
    [SerializeField] private GameParameters currentWeaponConfig;

    [Header("Transition Sets")]
    [SerializeField] private List<WeaponTransitionSet> transitionSets;

    [Header("Animation Settings")]
    [SerializeField] private float offScreenDistance = 1200f;
    [SerializeField] private float transitionDuration = 0.6f;
    [SerializeField] private float maxRandomDelay = 0.4f;
    /// <summary>
    /// easeIn is applied when pieces slide onto the screen and easeOut when they slide off.
    /// </summary>
    [SerializeField] private Ease easeIn = Ease.OutBack;
    [SerializeField] private Ease easeOut = Ease.InQuart;

    [Header("UI References")]
    [SerializeField] private GameObject fadeGameObject;
    [SerializeField] private CanvasGroup raycastBlocker;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Resting positions are recorded before SetupInitialState moves the pieces, or the
            // off-screen spots would be saved as resting ones.
            InitializeAllSets();
        }
        else
        {
            // Returning here keeps the duplicate from running SetupInitialState on its own pieces
            // as it is destroyed.
            Destroy(gameObject);
            return;
        }

        // Starts with every piece off-screen: bottom ones moved down and top ones moved up, e.g.
        // 1200 units away from their resting point.
        SetupInitialState();
    }

    private void InitializeAllSets()
    {
        // Запоминаем начальные позиции для ВСЕХ списков во всех наборах
        foreach (var set in transitionSets)
        {
            foreach (var obj in set.bottomObjects) set.bottomInitialPos.Add(obj.anchoredPosition);
            foreach (var obj in set.topObjects) set.topInitialPos.Add(obj.anchoredPosition);
        }
    }

    private void SetupInitialState()
    {
        fadeGameObject.SetActive(false);
        if (raycastBlocker != null) raycastBlocker.alpha = 1f;

        foreach (var set in transitionSets)
        {
            set.container.SetActive(false);
            // Ставим все объекты за пределы экрана
            for (int i = 0; i < set.bottomObjects.Count; i++)
                set.bottomObjects[i].anchoredPosition = set.bottomInitialPos[i] + Vector2.down * offScreenDistance;
            for (int i = 0; i < set.topObjects.Count; i++)
                set.topObjects[i].anchoredPosition = set.topInitialPos[i] + Vector2.up * offScreenDistance;
        }
    }

    public void LoadSceneAsync(int sceneIndex)
    {
        // This returns at once; the coroutine belongs to this persistent object, so it keeps
        // running while the old scene unloads.
        StartCoroutine(LoadRoutine(sceneIndex));
    }

    private IEnumerator LoadRoutine(int sceneIndex)
    {
        // Выбираем активный набор по типу оружия из конфига
        WeaponTransitionSet activeSet = transitionSets.Find(s => s.weaponType == currentWeaponConfig.weaponType);

        // With no set for the configured weapon type, the routine logs an error and ends without
        // loading any scene.
        if (activeSet == null)
        {
            Debug.LogError("SceneLoader: Набор для этого типа оружия не найден в списке!");
            yield break;
        }

        fadeGameObject.SetActive(true);
        activeSet.container.SetActive(true);
        // Raycasts are blocked only for the duration of the transition.
        raycastBlocker.blocksRaycasts = true; // Блок клика мыши только на время анимации

        // --- ЭТАП 1: ВЪЕЗД ---
        Sequence sIn = DOTween.Sequence().SetUpdate(true);

        // Елочки и мечи / Блеск и молот
        for (int i = 0; i < activeSet.bottomObjects.Count; i++)
        {
            // Join starts every tween at the sequence's beginning, and each has its own random
            // delay. The sequence can therefore last up to transitionDuration plus maxRandomDelay:
            // with the defaults, 0.6 + 0.4 = 1 second.
            sIn.Join(activeSet.bottomObjects[i].DOAnchorPos(activeSet.bottomInitialPos[i], transitionDuration)
                .SetEase(easeIn).SetDelay(Random.Range(0f, maxRandomDelay)));
        }

        // Мечи и кровь / Чайники и лепестки
        for (int i = 0; i < activeSet.topObjects.Count; i++)
        {
            sIn.Join(activeSet.topObjects[i].DOAnchorPos(activeSet.topInitialPos[i], transitionDuration)
                .SetEase(easeIn).SetDelay(Random.Range(0f, maxRandomDelay)));
        }

        // The scene loads only after every piece has reached its resting spot and covers the
        // screen.
        yield return sIn.WaitForCompletion();

        // --- ЗАГРУЗКА СЦЕНЫ ---
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneIndex);
        while (!asyncLoad.isDone) yield return null;

        // Пауза на уровне
        yield return new WaitForSecondsRealtime(0.4f);

        // --- ЭТАП 2: ВЫЕЗД ---
        Sequence sOut = DOTween.Sequence().SetUpdate(true);

        // The exit mirrors the entry with easeOut and fresh random delays. For example, a bottom
        // piece resting at (0, -300) ends at (0, -1500) with the default distance of 1200.
        for (int i = 0; i < activeSet.bottomObjects.Count; i++)
        {
            Vector2 exitPos = activeSet.bottomInitialPos[i] + Vector2.down * offScreenDistance;
            sOut.Join(activeSet.bottomObjects[i].DOAnchorPos(exitPos, transitionDuration)
                .SetEase(easeOut).SetDelay(Random.Range(0f, maxRandomDelay)));
        }

        for (int i = 0; i < activeSet.topObjects.Count; i++)
        {
            // Top pieces leave upward, back to where SetupInitialState put them, so the next
            // transition starts from the same spot.
            Vector2 exitPos = activeSet.topInitialPos[i] + Vector2.up * offScreenDistance;
            sOut.Join(activeSet.topObjects[i].DOAnchorPos(exitPos, transitionDuration)
                .SetEase(easeOut).SetDelay(Random.Range(0f, maxRandomDelay)));
        }

        // Input is released and the set hidden only after the last piece has left.
        yield return sOut.WaitForCompletion();

        // Финальная очистка
        raycastBlocker.blocksRaycasts = false;
        activeSet.container.SetActive(false);
        fadeGameObject.SetActive(false);
    }
}
