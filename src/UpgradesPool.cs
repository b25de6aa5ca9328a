/*
 * Keeps a live list of upgrades and a serialized base list that the reset copies from.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenuAttribute(menuName = "Upgrades/UpgradesPool", fileName = "UpgradesPool")]
public class UpgradesPool : ScriptableObject
{
    public List<UpgradeData> upgradeDatas = new List<UpgradeData>();
    [SerializeField] private List<UpgradeData> baseUpgrades;
    
    public void ResetToDefaults()
    {
        // Builds a new list, so later changes to upgradeDatas leave baseUpgrades unchanged.
        upgradeDatas = new List<UpgradeData>(baseUpgrades);
    }
}
