/*
 * Runs the level-up upgrade screen. It opens a panel, fills up to three cards with distinct random
 * entries from an upgrade pool, and applies the chosen UpgradeData by adding its value to the
 * matching weapon, stamina, portal or ability stats. Opening calls GameProcessManager.Pause, and
 * only ApplyUpgrade leads to the close animation whose completion calls UnPause, so the game stays
 * paused until a card's upgrade is applied. Unlock upgrades edit the pool itself, adding their
 * follow-up upgrades and removing themselves, so later menus offer different choices. Every tween
 * uses SetUpdate(true), which runs it on unscaled time, so it plays even at a time scale of zero.
 */
using DG.Tweening;
using UnityEngine;

public class UpgradeManager : MonoBehaviour
{
    public static UpgradeManager Instance;

    [Header("Animation Settings")]
    [SerializeField] private float animationDuration = 0.4f;
    [SerializeField] private Ease showEase = Ease.OutBack; // Упругое появление
    [SerializeField] private Ease hideEase = Ease.InBack;  // Сжатие в точку
    
    [Header("References to SOs")]
    [SerializeField] private SwordData swordData;
    [SerializeField] private CrossbowData crossbowData;
    [SerializeField] private HammerData hammerData;
    [SerializeField] private StaminaData staminaData;
    [SerializeField] private PortalData portalData;
    [SerializeField] private Portal portalScript;
    [SerializeField] private AbilityStats abilityStats;
    
    
    [Header("UI References")]
    [SerializeField] private GameObject upgradePanel;
    [SerializeField] private Transform menuContainer;
    [SerializeField] private UpgradeCard[] cardUIs;
    [SerializeField] private CanvasGroup panelGroup;

    [Header("Pool of Upgrades")]
    [SerializeField] private UpgradesPool upgradesPool;


    /// <summary>
    /// These follow-up upgrades enter the pool when the matching unlock is applied; they are not
    /// offered before that unless the pool already holds them.
    /// </summary>
    [Header("Crit Upgrades")] 
    [SerializeField] private UpgradeData critChanceUpgrade,
        critPowerUpgrade;
    [Header("Curse Upgrades")]
    [SerializeField] private UpgradeData curseChanceUpgrade,
        curseDurationUpgrade;
    [Header("Bleed Upgrades")]
    [SerializeField] private UpgradeData bleedChanceUpgrade,
        bleedDurationUpgrade,
        bleedPowerUpgrade;
    [Header("Stun Upgrades")]
    [SerializeField] private UpgradeData stunChanceUpgrade,
        stunDurationUpgrade;
    [Header("Freeze Upgrades")]
    [SerializeField] private UpgradeData freezeChanceUpgrade,
        freezeDurationUpgrade;

    void Awake()
    {
        Instance = this;
    }

    public void ShowUpgradeMenu()
    {
        // 1. Включаем объект
        upgradePanel.SetActive(true);
        GameProcessManager.Instance.Pause();
        // 2. Анимация затемнения фона
        panelGroup.alpha = 0;
        // Reset on every open because the close animation turns it off.
        panelGroup.interactable = true;
        panelGroup.DOFade(1, animationDuration).SetUpdate(true); 

        // 3. Анимация самого меню (Попап)

        menuContainer.localScale = Vector3.zero;
        menuContainer.DOScale(1, animationDuration)
            .SetEase(showEase)
            .SetUpdate(true);

        // 4. Генерация карт с задержкой
        var upgrades = GetRandomUpgrades(3);
        for (int i = 0; i < cardUIs.Length; i++)
        {
            // Slots beyond the number of picks are hidden: with only two entries left in the pool,
            // the third card is switched off.
            if (i < upgrades.Count)
            {
                cardUIs[i].gameObject.SetActive(true);
                cardUIs[i].Setup(upgrades[i], this);

                // Анимация появления карт
                cardUIs[i].transform.localScale = Vector3.zero;
                // Staggered start: card 0 begins growing at 0.2 s, card 1 at 0.3 s and card 2 at
                // 0.4 s, each taking 0.5 s.
                cardUIs[i].transform.DOScale(1, 0.5f)
                    .SetDelay(0.2f + i * 0.1f)
                    .SetEase(Ease.OutBack)
                    .SetUpdate(true);
            }
            else
            {
                cardUIs[i].gameObject.SetActive(false);
            }
        }
    }

    public void ApplyUpgrade(UpgradeData data)
    {
        // Each case changes one stat by data.value; an unmatched type changes nothing, but the
        // menu still closes.
        switch (data.type)
        {
            case UpgradeType.SwordDamage:
                swordData.damage += data.value;
                break;
            case UpgradeType.SwordAttackSpeed:
                swordData.spinSpeed += data.value;
                break;
            case UpgradeType.SwordSize:
                swordData.weaponSize += data.value;
                // After weaponSize changes, ApplyWeaponSettings is called on the first SwordCombat
                // found in the scene.
                FindFirstObjectByType<SwordCombat>().ApplyWeaponSettings();
                break;
            case UpgradeType.StaminaMax:
                staminaData.maxStamina+= data.value;
                break;
            case UpgradeType.StaminaRegen:
                staminaData.regenerationRate += data.value;
                break;
            case UpgradeType.ArrowDamage:
                // Both ends of the damage range move by the same amount, so the width of the range
                // is kept.
                crossbowData.minDamage += data.value;
                crossbowData.maxDamage += data.value;
                break;
            case UpgradeType.ArrowSize:
                crossbowData.arrowSize += data.value;
                break;
            case UpgradeType.HammerDamage:
                hammerData.maxChargedDamage += data.value;
                hammerData.minChargedDamage += data.value;
                hammerData.normalDamage += data.value;
                break;
            case UpgradeType.HammerSize:
                hammerData.weaponSize += data.value;
                break;
            case UpgradeType.HammerSpeed:
                // The durations are multiplied by value divided by 100 instead of being added to,
                // so value acts as a percentage and repeated picks compound.
                hammerData.chargedAttackDuration *= data.value / 100;
                hammerData.normalAttackDuration *= data.value / 100;
                break;
            case UpgradeType.ArrowSpeed:
                crossbowData.arrowSpeed += data.value;
                break;
            case UpgradeType.PortalHeal:
                portalScript.Heal(data.value);
                break;
            case UpgradeType.BleedChance:
                abilityStats.bleed.chance += data.value;
                break; 
            case UpgradeType.BleedDuration:
                abilityStats.bleed.duration += data.value;
                break; 
            case UpgradeType.BleedPower:
                abilityStats.bleed.power += data.value;
                break;
            case UpgradeType.FreezeChance:
                abilityStats.freeze.chance += data.value;
                break; 
            case UpgradeType.FreezeDuration:
                abilityStats.freeze.duration += data.value;
                break; 
            case UpgradeType.CurseChance:
                abilityStats.curse.chance += data.value;
                break; 
            case UpgradeType.CurseDuration:
                abilityStats.curse.duration += data.value;
                break; 
            case UpgradeType.StunChance:
                abilityStats.stun.chance += data.value;
                break; 
            case UpgradeType.StunDuration:
                abilityStats.stun.duration += data.value;
                break; 
            case UpgradeType.CritChance:
                abilityStats.crit.chance += data.value;
                break; 
            case UpgradeType.CritPower:
                abilityStats.crit.power += data.value;
                break;
            case UpgradeType.CritUnlock:
                abilityStats.crit.isUnlocked =  true;
                // Each unlock case follows the same pattern: it sets the flag, adds the ability's
                // follow-up upgrades to the pool and removes the first occurrence of this unlock
                // entry, so that entry is not drawn again.
                upgradesPool.upgradeDatas.Add(critChanceUpgrade);
                upgradesPool.upgradeDatas.Add(critPowerUpgrade);
                upgradesPool.upgradeDatas.Remove(data);
                break;
            case UpgradeType.BleedUnlock:
                abilityStats.bleed.isUnlocked =  true;
                upgradesPool.upgradeDatas.Add(bleedChanceUpgrade);
                upgradesPool.upgradeDatas.Add(bleedPowerUpgrade);
                upgradesPool.upgradeDatas.Add(bleedDurationUpgrade);
                upgradesPool.upgradeDatas.Remove(data);
                break;
            case UpgradeType.StunUnlock:
                abilityStats.stun.isUnlocked =  true;
                upgradesPool.upgradeDatas.Add(stunChanceUpgrade);
                upgradesPool.upgradeDatas.Add(stunDurationUpgrade);
                upgradesPool.upgradeDatas.Remove(data);
                break;
            case UpgradeType.FreezeUnlock:
                abilityStats.freeze.isUnlocked =  true;
                upgradesPool.upgradeDatas.Add(freezeChanceUpgrade);
                upgradesPool.upgradeDatas.Add(freezeDurationUpgrade);
                upgradesPool.upgradeDatas.Remove(data);
                break;
            case UpgradeType.CurseUnlock:
                abilityStats.curse.isUnlocked =  true;
                upgradesPool.upgradeDatas.Add(curseChanceUpgrade);
                upgradesPool.upgradeDatas.Add(curseDurationUpgrade);
                upgradesPool.upgradeDatas.Remove(data);
                break;
            default:
                break;
        }

        // Runs for every type, including unmatched ones.
        CloseMenuAnimation();
    }

    private void CloseMenuAnimation()
    {
        // Both tweens are added with Join, so the scale-down and the fade run together over
        // animationDuration.
        Sequence s = DOTween.Sequence();
        // Turned off before the animation so the cards cannot be clicked again while the panel
        // shrinks.
        panelGroup.interactable = false;
        // Сжатие меню в точку
        s.Join(menuContainer.DOScale(0, animationDuration).SetEase(hideEase));
        // Убираем затемнение

        s.Join(panelGroup.DOFade(0, animationDuration));
        s.SetUpdate(true);
        // Hides the panel and unpauses only after the close animation finishes, so play resumes
        // once the panel is gone.
        s.OnComplete(()=>{ upgradePanel.SetActive(false); GameProcessManager.Instance.UnPause(); });
    }

    private System.Collections.Generic.List<UpgradeData> GetRandomUpgrades(int count)
    {
        // Works on a copy, so the real pool is untouched. Each pick is removed from the copy, so
        // no slot is chosen twice, and the loop stops early when the copy runs out.
        var pool = new System.Collections.Generic.List<UpgradeData>(upgradesPool.upgradeDatas);
        var result = new System.Collections.Generic.List<UpgradeData>();
        for (int i = 0; i < count && pool.Count > 0; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so r is always a valid index.
            int r = Random.Range(0, pool.Count);
            result.Add(pool[r]);
            pool.RemoveAt(r);
        }
        return result;
    }
}
