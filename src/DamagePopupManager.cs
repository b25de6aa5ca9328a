/*
 * Spawns a pooled damage popup at a world position and hands it the amount, the type and a font
 * chosen by that type. Awake overwrites the static Instance, so the last manager to wake is the
 * one other code reaches.
 */
using Lean.Pool;
using TMPro;
using UnityEngine;

public class DamagePopupManager : MonoBehaviour
{
    public static DamagePopupManager Instance;

    [SerializeField] private DamagePopup popupPrefab;
    [Header("Fonts Assets")]
    [SerializeField] private TMP_FontAsset normalFont;
    [SerializeField] private TMP_FontAsset critFont;
    [SerializeField] private TMP_FontAsset bleedFont;
    [SerializeField] private TMP_FontAsset bossFont;
    private void Awake()
    {
        Instance = this;
    }

    public void CreatePopup(Vector3 position, float amount, DamagePopupType type)
    {
        DamagePopup popup = LeanPool.Spawn(popupPrefab, position, Quaternion.identity);
        // Any type not matched below, including a type with no own case, falls back to normalFont.
        TMP_FontAsset selectedFont = type switch
        {
            DamagePopupType.Critical => critFont,
            DamagePopupType.Bleed => bleedFont,
            DamagePopupType.Boss => bossFont,
            _ => normalFont
        };
        popup.Setup(amount, type, selectedFont);
    }
}
