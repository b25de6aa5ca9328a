/*
 * Fills one upgrade choice card from an UpgradeData asset: a localized title, a localized
 * description with the upgrade's value inserted, an icon, an optional background, and a font
 * picked by effect family. The card keeps the data and the UpgradeManager it was given, and its
 * button passes that data back to the manager's ApplyUpgrade. Setup can be called again on the
 * same card, because it replaces the button listener rather than adding to it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;
using DG.Tweening; // Importar DOTween

public class UpgradeCard : MonoBehaviour
{
    [Header("UI Refs")]
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private Image iconImage;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Button selectButton;

    [Header("Fonts Settings")]
    [SerializeField] private TMP_FontAsset standardFont;
    [SerializeField] private TMP_FontAsset bleedFont;
    [SerializeField] private TMP_FontAsset freezeFont;
    [SerializeField] private TMP_FontAsset stunFont;
    [SerializeField] private TMP_FontAsset critFont;
    [SerializeField] private TMP_FontAsset curseFont;

    /// <summary>
    /// Stored by Setup so the click listener reads them when the button is pressed, not when it was
    /// wired.
    /// </summary>
    private UpgradeData currentData;
    private UpgradeManager manager;

    public void Setup(UpgradeData data, UpgradeManager mngr)
    {
        currentData = data;
        manager = mngr;

        titleText.text = LeanLocalization.GetTranslationText(data.titleToken);

        string format = LeanLocalization.GetTranslationText(data.descriptionToken);
        // The translated description is a composite format string, so a translation like "Damage
        // +{0}%" with value 15 gives "Damage +15%".
        descriptionText.text = string.Format(format, data.value);

        iconImage.sprite = data.icon;
        // The background image is optional; without one, only the icon is set.
        if (backgroundImage != null)
        {
            backgroundImage.sprite = data.bg;
        }
        
        ApplyAbilityTheme(data.type);

        // Clearing first keeps a reused card from also applying an upgrade from an earlier Setup
        // call.
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(() => manager.ApplyUpgrade(currentData));
    }

    /// <summary>
    /// Groups upgrade types by effect so that, for example, BleedChance and BleedPower share the
    /// bleed font, and the title and description always use the same font.
    /// </summary>
    private void ApplyAbilityTheme(UpgradeType type)
    {
        TMP_FontAsset selectedFont = standardFont;
        switch (type)
        {
            case UpgradeType.BleedUnlock:
            case UpgradeType.BleedChance:
            case UpgradeType.BleedDuration:
            case UpgradeType.BleedPower:
                selectedFont = bleedFont;
                break;

            case UpgradeType.FreezeUnlock:
            case UpgradeType.FreezeChance:
            case UpgradeType.FreezeDuration:
                selectedFont = freezeFont;
                break;

            case UpgradeType.StunUnlock:
            case UpgradeType.StunChance:
            case UpgradeType.StunDuration:
                selectedFont = stunFont;
                break;

            case UpgradeType.CritUnlock:
            case UpgradeType.CritChance:
            case UpgradeType.CritPower:
                selectedFont = critFont;
                break;

            case UpgradeType.CurseUnlock:
            case UpgradeType.CurseChance:
            case UpgradeType.CurseDuration:
                selectedFont = curseFont;
                break;

            // Any type not listed above keeps the standard font.
            default:
                selectedFont = standardFont;
                break;
        }
        
        titleText.font = selectedFont;
        descriptionText.font = selectedFont;
    }
}
