/*
 * Animates experience pickups and turns them into levels. A picked-up soul hops aside, flies to
 * the portal transform and is returned to the pool, and only then is its xp added. Reaching the
 * XPData threshold raises the level, resets the xp, updates the level text and opens
 * UpgradeManager's menu.
 */
using System;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using FMODUnity; 
using Lean.Localization;

public class XPManager : MonoBehaviour
{
    [Header("Animation Settings")]
    [SerializeField] private float jumpPower = 1.5f; // Высота отскока при выпадении
    [SerializeField] private float jumpDuration = 0.4f; // Время на отскок
    [SerializeField] private float flyDuration = 0.6f; // Время полета в портал
    [SerializeField] private float fillDuration = 0.3f;
    
    [Header("Art")]
    [SerializeField] private Image fillImage;
    [SerializeField] private TextMeshProUGUI levelText; // Текст уровня
    [Header("Refs")]
    [SerializeField] private XPData xPData;
    [SerializeField] private Transform portalTransform;

    private int currentLvl;
    public static XPManager Instance;

    public void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Инициализируем полоску и текст мгновенно
        UpdateSlider(true);
        UpdateText();
    }

    public void PickUp(XpSoul xp)
    {
        Collider2D col;
        if (xp.TryGetComponent<Collider2D>(out col))
        {
            // The collider is disabled first, so the soul registers no further collisions during
            // its flight.
            col.enabled = false;
        }

        RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Player/P_XpPickUp");

        Sequence s = DOTween.Sequence();

        // The hop lands 1 unit up, with a random sideways offset between -1 and 1.
        Vector3 jumpTarget = xp.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, 0); // Чуть в сторону
            
        s.Append(
            xp.transform.DOJump(jumpTarget, jumpPower, 1, jumpDuration)
        );

        s.Append(
            xp.transform.DOMove(portalTransform.position, flyDuration)
            .SetEase(Ease.InBack) // InBack - медленный старт, ускорение (всасывание)
        );

        // 4. Действия после анимации
        s.OnComplete(() =>
        {
            // Read before the object goes back to the pool.
            float xpAmount = xp.xpCount;
            
            // Удаляем объект
            LeanPool.Despawn(xp.gameObject);
            
            // Добавляем опыт
            AddXP(xpAmount);
        });
    }

    private void AddXP(float amount)
    {
        xPData.currentXp += amount;
        // At most one level is gained per call, and any surplus is dropped: at 90 of 100, a gain
        // of 30 reaches 120, levels up and restarts from 0, so the extra 20 is lost.
        if (xPData.currentXp >= xPData.XpToLvlUp)
        {
            LevelUP();
        }
        
        // Also runs after a level-up, so the bar animates down to the new, empty percentage.
        UpdateSlider(false);
    }

    private void LevelUP()
    {
        RuntimeManager.PlayOneShot("event:/SFX/InGameSFX/Player/P_LvlUp");
        xPData.currentLvl++;
        // The threshold grows geometrically by levelUpModifier, e.g. 100, 150, then 225 at 1.5.
        xPData.XpToLvlUp *= xPData.levelUpModifier;
        xPData.currentXp = 0;

        UpdateText();

        UpgradeManager.Instance.ShowUpgradeMenu();
    }

    private void UpdateSlider(bool instant)
    {
        if (fillImage == null) return;

        float percent = xPData.currentXp / xPData.XpToLvlUp;

        if (instant)
        {
            fillImage.fillAmount = percent;
        }
        else
        {
            fillImage.DOFillAmount(percent, fillDuration).SetEase(Ease.OutCubic);
        }
    }

    private void UpdateText()
    {
            string template = LeanLocalization.GetTranslationText(xPData.lvlTextToken);

            // Without a translation the label falls back to a fixed prefix. A template whose
            // placeholders don't fit the single argument, such as one using {1}, throws
            // FormatException, and the level is appended to it instead.
            if (string.IsNullOrEmpty(template)) 
            {
                   levelText.text = "Lvl: " + xPData.currentLvl;
            }
            else
            {
                        try 
                    {
                           levelText.text = string.Format(template, xPData.currentLvl);
                    } 
                  catch (FormatException)
                {
                     levelText.text = template + " " + xPData.currentLvl;
                }
            }
    }
}
