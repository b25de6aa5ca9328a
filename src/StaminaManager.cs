/*
 * Keeps a stamina value stored in a StaminaData object. Each frame it drains the value while an
 * attack is flagged through SetConsuming, refills it for melee weapons otherwise, and copies the
 * level onto a fill image. Other code reaches it through the static Instance to toggle the drain,
 * spend or restore amounts directly, and read HasStamina. For melee weapons the bar's canvas group
 * fades out when stamina is full and back in when it is not.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI; // Для Image

public class StaminaManager : MonoBehaviour
{
    public static StaminaManager Instance; // Синглтон для легкого доступа

    [SerializeField] private StaminaData staminaSettings;

    [SerializeField] private Image staminaFillImage;
    [SerializeField] private CanvasGroup uiGroup;
    [SerializeField] private GameParameters currentWeapon;

    private bool isConsuming = false; // Флаг: идет ли атака прямо сейчас
    public bool HasStamina => hasStamina;
    private Tween fadeTween;
    /// <summary>
    /// Recomputed at the top of Update, before that frame's drain, so it can still read true on the
    /// frame stamina reaches zero.
    /// </summary>
    private bool hasStamina;
    private float staminaCd;

    public float CurrentStaminaPercent
    {
        get { return staminaSettings.currentStamina / staminaSettings.maxStamina; }
    }

    void Awake()
    {
        // setup Instance
        Instance = this;

        // Инициализация
        staminaSettings.currentStamina = staminaSettings.maxStamina;
        // Hammer keeps whatever fill and alpha the bar already has in the scene; every other
        // weapon starts with a full, hidden bar.
        if (currentWeapon.weaponType != CurrentWeaponType.Hammer)
        {
            staminaSettings.currentStamina = staminaSettings.maxStamina;
            staminaFillImage.fillAmount = 1;
            uiGroup.alpha = 0;
        }
    }

    void Update()
    {
        hasStamina = staminaSettings.currentStamina > 0;

        // 1. Если мы атакуем — тратим выносливость
        if (isConsuming)
        {
            ConsumeStamina();
        }
        // 2. Если НЕ атакуем — восстанавливаем
        // Проверяем !isConsuming, чтобы не было конфликта в одном кадре
        if (currentWeapon.weaponType == CurrentWeaponType.Melee && !isConsuming)
        {
            RegenerateStamina();
        }

        UpdateUI();
    }

    public void SetConsuming(bool state)
    {
        isConsuming = state;
    }

    public void ConsumeStaminaManual(float amount)
    {
        // Not clamped, so the value can drop below zero; HasStamina then reads false until the
        // value rises above zero again.
        staminaSettings.currentStamina -= amount;
    }
    public void HealStamina(float amount)
    {
        staminaSettings.currentStamina = Mathf.Min(staminaSettings.currentStamina + amount, staminaSettings.maxStamina);
    }

    private void ConsumeStamina()
    {
        if (staminaSettings.currentStamina > 0)
        {
            // Rates are per second: a consumptionRate of 20 over a 0.02 s frame removes 0.4.
            staminaSettings.currentStamina -= staminaSettings.consumptionRate * Time.deltaTime;
            staminaSettings.currentStamina = Mathf.Max(staminaSettings.currentStamina, 0);
        }
    }

    private void RegenerateStamina()
    {
        if (staminaSettings.currentStamina < staminaSettings.maxStamina)
        {
            staminaSettings.currentStamina += staminaSettings.regenerationRate * Time.deltaTime;
            staminaSettings.currentStamina = Mathf.Min(staminaSettings.currentStamina, staminaSettings.maxStamina);
        }
    }

    private void UpdateUI()
    {
        // Обновляем заливку бара
        if (staminaFillImage != null)
        {
            staminaFillImage.fillAmount = staminaSettings.currentStamina / staminaSettings.maxStamina;
        }

        // Обновляем плавное исчезновение UI
        if (currentWeapon.weaponType == CurrentWeaponType.Melee)
        {
            bool isFull = staminaSettings.currentStamina >= staminaSettings.maxStamina;
            if (isFull && uiGroup.alpha > 0)
            {
                // A fade only starts when no tween is active, so a running fade is never cut off;
                // if stamina fills during a fade-in, the fade-out starts on the first frame after
                // that fade-in ends.
                if (fadeTween == null || !fadeTween.IsActive())
                {
                    fadeTween = uiGroup.DOFade(0, staminaSettings.fadeDuration);
                }
            }
            else if (!isFull && uiGroup.alpha < 1)
            {
                if (fadeTween == null || !fadeTween.IsActive())
                {
                    fadeTween = uiGroup.DOFade(1, staminaSettings.fadeDuration);
                }
            }
        }
    }
}
