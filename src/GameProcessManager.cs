/*
 * Handles the game's pause, loss and scene changes. Pausing disables the three weapon controllers,
 * shows the cursor and sets the time scale to 0; UnPause reverses all of it and hides the pause
 * panel. The pause input action is subscribed only while this component is enabled, and its
 * handler toggles on the pause panel's visibility. A loss shows and fades in the lose panel,
 * punches its text, and pauses only once that punch finishes. Scene changes reset the time scale
 * and kill tweens, then go through SceneLoader's animated transition or a direct load.
 */
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameProcessManager : MonoBehaviour
{
    public static GameProcessManager Instance;

    [SerializeField] private GameObject losePanel;
    [SerializeField] private CanvasGroup losePanelCanvasGroup;
    [SerializeField] private float loseFadeDuration = 0.3f;
    [SerializeField] private TextMeshProUGUI loseText;
    [SerializeField] private SwordMovement swordMovement;
    [SerializeField] private CrossbowController crossbowController;
    [SerializeField] private HammerMovement hammerMovement;

    [SerializeField] private InputActionReference pauseAction;
    bool isPaused;
    [SerializeField] private GameObject pausePanel;

    private void Awake()
    {
        Instance = this;        
    }

    /// <summary>
    /// When already paused, UnPause runs first and the pause is then applied again, so the game
    /// stays paused but the pause panel ends up hidden.
    /// </summary>
    public void Pause()
    {
        if (isPaused)
        {
            UnPause();
        }
        swordMovement.enabled = false;
        crossbowController.enabled = false;
        hammerMovement.enabled = false;
        Cursor.visible = true;
        isPaused = true;
        Time.timeScale = 0;
        
    }
    /// <summary>
    /// The panel's active state, not isPaused, decides the toggle, so a pause from Lose, which
    /// shows no panel, is not undone by this key.
    /// </summary>
    void PausePressed(InputAction.CallbackContext context)
    {
        // Pressed again while its panel shows, the key resumes the game.
        if (pausePanel.activeSelf)
        {
            UnPause();
            return;
        }
        Pause();
        pausePanel.SetActive(true);
    }

    public void UnPause()
    {
        isPaused = false;
        swordMovement.enabled = true;
        crossbowController.enabled = true;
        hammerMovement.enabled = true;
        Cursor.visible = false;
        pausePanel.SetActive(false);
        Time.timeScale = 1;
    }

    public void Lose()
    {
        losePanel.SetActive(true);
        RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/SFX_Lose");
        losePanelCanvasGroup.DOFade(1, loseFadeDuration);  
        // The punch runs in scaled time for one second, so it plays out fully before Pause sets
        // the time scale to 0.
        loseText.transform.DOPunchScale(Vector3.one * 0.3f, 1f, 5, 1).OnComplete(() => { Pause(); });

    }

    public void LoadNextLevel()
    {

        // Passing false kills every running tween without running its completion, so no tween or
        // callback carries on while the scene is replaced.
        DOTween.KillAll(false);
        Time.timeScale = 1;
        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        int nextSceneIndex = currentSceneIndex + 1;

        // Past the last scene in build settings, the game loads scene 0 directly without the
        // transition. For example, with 5 scenes, index 4 gives 5 and falls back to 0.
        if (nextSceneIndex < SceneManager.sceneCountInBuildSettings)
        {
            SceneLoader.Instance.LoadSceneAsync(nextSceneIndex);
        }
        else
        {
            Debug.Log("Все уровни пройдены!");
            SceneManager.LoadScene(0);
        }

    }
    public void ToMenu()
    {
        // The transition's tweens and its wait use unscaled time, so they run even at a time scale
        // of 0.
        SceneLoader.Instance.LoadSceneAsync(0);
    }
    public void Restart()
    {        
        DOTween.KillAll(false);
        
        // Reloads at once without a transition. Like LoadNextLevel it resets the time scale, since
        // a restart after a loss would otherwise load with time still frozen.
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    private void OnEnable()
    {
        // Enabling here and disabling in OnDisable keeps the handler bound only while this
        // component is active.
        pauseAction.action.Enable();
        pauseAction.action.performed += PausePressed;
    }

    private void OnDisable()
    {
        pauseAction.action.Disable();
        pauseAction.action.performed -= PausePressed;
    }
}
