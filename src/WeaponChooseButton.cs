/*
 * Commits a weapon choice when the button is released. It adds the weapon's upgrades to the shared
 * UpgradesPool, writes weaponType into the GameParameters asset and loads the next scene through
 * SceneLoader. Melee weapons add five upgrades and all others add three.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class WeaponChooseButton : BaseButton
{
    [SerializeField] private GameParameters weapon;
    [SerializeField] private UpgradesPool upgradesPool;
    [SerializeField] private CurrentWeaponType weaponType;

    [Header("Weapon Upgrades")]
    [SerializeField] private UpgradeData damageUpgrade;
    [SerializeField] private UpgradeData sizeUpgrade;
    [SerializeField] private UpgradeData speedUpgrade;
    [SerializeField] private UpgradeData maxStaminaUpgrade;
    [SerializeField] private UpgradeData staminaRegenUpgrade;
    public override void Awake()
    {
        base.Awake();
    }
    

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        // Add appends to the pool's list, so these three entries join whatever upgrades it already
        // holds.
        upgradesPool.upgradeDatas.Add(damageUpgrade);
        upgradesPool.upgradeDatas.Add(sizeUpgrade);
        upgradesPool.upgradeDatas.Add(speedUpgrade);
        // Only melee weapons use stamina, so only they get the two stamina upgrades.
        if (weaponType == CurrentWeaponType.Melee)
        {
            upgradesPool.upgradeDatas.Add(maxStaminaUpgrade);
            upgradesPool.upgradeDatas.Add(staminaRegenUpgrade);
        }
        weapon.weaponType = weaponType;
        // Scene order follows the build list: from build index 2 this loads index 3.
        int nextSceneIndex = SceneManager.GetActiveScene().buildIndex + 1;
        SceneLoader.Instance.LoadSceneAsync(nextSceneIndex);
    }

}
