// Weapons, damage numbers, debuffs, XP, upgrades, the boss and the lamp, played through the start program's scenes.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lean.Pool;
using TMPro;
using UnityEngine;
using Xunit;

public class WeaponAndProgressTests : Play
{
    // Menu to the waves scene with the weapon; the waves are stopped so only the test's enemies come.
    static void Arena(string weapon)
    {
        // Two seconds cover the load into scene 1; WaveManager is then switched off so only the
        // enemies a test spawns appear.
        Do("click Play", "click " + weapon, "wait 2");
        Find("WaveManager").SetActive(false);
    }

    /// <summary>
    /// Pausing and then clicking the panel's Next moves on to scene 2, where Guldan is.
    /// </summary>
    static void ToBoss() => Do("press Pause", "release Pause", "click Next", "wait 2");

    // An enemy from the prefab, spawned as WaveManager does; still unless speed is given.
    static BaseEnemy Foe(float x, float y, float hp = 1000, float speed = 0)
    {
        // The asserts count Health down from hp; for example, one crossbow bolt gives 1000 - 75 =
        // 925. Speed 0 keeps the enemy in place.
        var e = LeanPool.Spawn(Scenes.EnemyPrefab, new Vector3(x, y), Quaternion.identity).GetComponent<BaseEnemy>();
        e.maxHealth = hp;
        e.Speed = speed;
        return e;
    }

    /// <summary>
    /// Invariant culture keeps the decimal point, as in "mouse 2.5 -1.5", whatever the machine's
    /// locale.
    /// </summary>
    static string Mouse(float x, float y) => string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", x, y);

    /// <summary>
    /// The 0.05 s wait lets the weapon reach the mouse before the press, and the 0.3 s after
    /// release lets the swing finish.
    /// </summary>
    static void Tap(float x, float y) => Do(Mouse(x, y), "wait 0.05", "press Attack", "release Attack", "wait 0.3");

    /// <summary>
    /// Each popup is given as its text and its font name, such as "10 NormalFont" or "15 CritFont".
    /// </summary>
    static string[] Popups() => Engine.SceneObjects.Where(g => g.name == "DamagePopup")
        .Select(g => g.GetComponent<TMP_Text>()).Select(t => t.text + " " + t.font.name).ToArray();

    static Color Tint(BaseEnemy e) => e.GetComponentInChildren<SpriteRenderer>().color;

    /// <summary>
    /// The active debuff effect children, listed in a fixed order so that arrays can be compared.
    /// </summary>
    static string[] Fx(BaseEnemy e) => new[] { "BleedFx", "FreezeFx", "StunFx", "CurseFx" }
        .Where(n => Enumerable.Range(0, e.transform.childCount).Any(i => e.transform.GetChild(i).name == n && e.transform.GetChild(i).gameObject.activeSelf)).ToArray();

    static void Unlock(params AbilityStats.Ability[] abilities)
    {
        // Chance 100 makes every hit apply the ability.
        foreach (var a in abilities) { a.isUnlocked = true; a.chance = 100; }
    }

    /// <summary>
    /// These are the same UpgradeData objects that Scenes.Upgrades holds, so pools compare equal
    /// item by item.
    /// </summary>
    static List<UpgradeData> Ups(params UpgradeType[] types) => types.Select(t => Scenes.Upgrades[t]).ToList();

    static List<BaseEnemy> Living() => Engine.SceneObjects.Select(g => g.GetComponent<BaseEnemy>()).Where(e => e != null && !e.IsDead).ToList();

    // Taps every living enemy, dy off so the weapon's hitbox is on it, until none is left.
    static void KillAll(float dy)
    {
        // Five passes are made because one tap may not kill and new enemies can appear. dy places
        // the tap relative to the enemy: 0 for the sword, and -1 for the hammer, whose hit lands
        // one unit above the mouse (a tap at 3,0 hits an enemy at 3,1).
        for (int i = 0; i < 5; i++)
            foreach (BaseEnemy e in Living()) Tap(e.transform.position.x, e.transform.position.y + dy);
    }

    // A weak enemy at 3, 0 killed with one tap, its soul collected into the portal over the given wait.
    static void Harvest(float seconds)
    {
        // The enemy's 10 health and the sword's 10 damage make one tap a kill. Each soul is worth
        // 5 XP, so with XpToLvlUp at 10 the bar reads 0.50.
        Foe(3, 0, 10);
        Tap(3, 0);
        Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;

    [Fact]
    public void SwordFollowsMouseLooksAtNearestEnemyAndSpinsWhileStaminaLasts()
    {
        Arena("Sword");
        // The sword sits exactly on the mouse.
        Do(Mouse(2.5f, -1.5f), "wait 0.1");
        Transform sword = Find("Sword").transform;
        Assert.Equal(new Vector2(2.5f, -1.5f), (Vector2)sword.position);
        BaseEnemy near = Foe(3.5f, -0.5f);
        Foe(2.5f, 6);
        Do("wait 0.5");
        // From 2.5,-1.5, the near enemy lies along 1,1, which is 45 degrees; the other enemy is
        // 7.5 units away.
        Assert.InRange(Find("Eye1").transform.eulerAngles.z, 30f, 50f);

        // Holding Attack spins the sword: one second deals 20 to 100 damage in hits of 10 and
        // takes stamina from 100 to about 80, shown as 0.8.
        Do("press Attack", "wait 1");
        Assert.NotEqual(0f, sword.eulerAngles.z);
        Assert.InRange(near.Health, 900, 980);
        Assert.Contains("10 NormalFont", Popups());
        Assert.InRange(Scenes.Stamina.currentStamina, 75, 85);
        Assert.Contains("bar StaminaBar: 0.8", Do("look"));

        // By 5.3 s, stamina is down to 0 to 5 and the spin has stopped at 0 degrees. Holding on
        // deals nothing, and a second after release more than 15 stamina has come back.
        Do("wait 4.3");
        Assert.Equal(0f, sword.eulerAngles.z);
        float health = near.Health, stamina = Scenes.Stamina.currentStamina;
        Assert.InRange(stamina, 0, 5);
        Do("wait 0.5", "release Attack", "wait 1");
        Assert.Equal(health, near.Health);
        Assert.True(Scenes.Stamina.currentStamina > stamina + 15);
    }

    [Fact]
    public void HammerTapSwingsAndRefundsStaminaHoldChargesAndKnocksBack()
    {
        Arena("Hammer");
        // A tap that hits nothing costs 10 stamina, from 100 to 90.
        Do(Mouse(3, 0), "wait 0.1", "press Attack", "release Attack", "wait 0.3");
        Assert.Equal(new Vector2(3, 0), (Vector2)Find("Hammer").transform.position);
        Assert.Equal(90, Scenes.Stamina.currentStamina, 3);

        BaseEnemy enemy = Foe(3, 1);
        // A tap that hits deals normalDamage 15 (1000 to 985) and leaves stamina at 90, so its
        // cost is given back.
        Do("wait 0.1", "press Attack", "release Attack", "wait 0.3");
        Assert.Equal(985, enemy.Health);
        Assert.Equal(90, Scenes.Stamina.currentStamina, 3);

        // A 2.2 s charge pays 60 stamina (90 to 30), deals 150 damage (985 to 835), and throws the
        // enemy above y 10.
        Do("press Attack", "wait 2.2", "release Attack", "wait 0.6");
        Assert.Equal(835, enemy.Health, 3);
        Assert.Equal(30, Scenes.Stamina.currentStamina, 1);
        Assert.True(enemy.transform.position.y > 10);
    }

    [Fact]
    public void CrossbowAimsChargesAndShootsBoltsThatPierceCritDebuffKnockBackPassThePortalAndStopAtWalls()
    {
        Arena("Crossbow");
        Do(Mouse(0, 5), "wait 0.1");
        // The crossbow turns toward the mouse: a mouse at 0,5 gives 90 degrees and one at 8,0
        // gives 0.
        Assert.Equal(90f, Find("Crossbow").transform.eulerAngles.z, 1);
        Do(Mouse(8, 0), "wait 0.1");
        Assert.Equal(0f, Find("Crossbow").transform.eulerAngles.z, 1);
        Unlock(Scenes.Abilities.crit, Scenes.Abilities.curse);
        BaseEnemy near = Foe(4, 0), far = Foe(6, 0);

        // A 1.6 s charge fires one bolt. It hits both enemies for 75 each (1000 to 925), curses
        // near so its Damage is 0, pushes it past x 6, and leaves the portal at 100; 0.3 s later
        // the bolt is gone.
        Do("press Attack", "wait 1.6", "release Attack", "wait 0.1");
        Assert.NotNull(Find("Bolt"));
        Do("wait 0.25");
        Assert.Equal(925, near.Health);
        Assert.Equal(925, far.Health);
        Assert.Equal(0, near.Damage);
        Assert.True(near.transform.position.x > 6);
        Assert.Equal(100, Scenes.Portal.currentHealth);
        Do("wait 0.3");
        Assert.Null(Find("Bolt"));
    }

    [Fact]
    public void DamageNumbersShowNormalCriticalBleedAndBossHits()
    {
        Arena("Sword");
        ToBoss();
        Tap(7, 0);
        // Damage on Guldan is shown in BossFont.
        Assert.Equal(new[] { "10 BossFont" }, Popups());
        Do("wait 0.5");
        Foe(3, -3);
        // Chance 100 with the abilities still locked gives a plain 10.
        Scenes.Abilities.crit.chance = Scenes.Abilities.bleed.chance = 100;
        Tap(3, -3);
        Do("wait 0.3");
        Assert.Equal(new[] { "10 NormalFont" }, Popups());
        Unlock(Scenes.Abilities.crit, Scenes.Abilities.bleed);
        Do("wait 0.3");
        Tap(3, -3);
        // Once unlocked, the crit shows 15, and a bleed tick of 5 follows within 0.3 s.
        Assert.Equal(new[] { "15 CritFont" }, Popups());
        Do("wait 0.3");
        Assert.Contains("5 BleedFont", Popups());
    }

    [Fact]
    public void DebuffsTintShowParticlesSlowAndDisarmThenEndWhiteEvenAfterASecondBleed()
    {
        Arena("Sword");
        BaseEnemy enemy = Foe(4.5f, 0, speed: 3);
        Unlock(Scenes.Abilities.bleed, Scenes.Abilities.freeze, Scenes.Abilities.stun, Scenes.Abilities.curse);
        // The enemy walks for half a second first, which puts it in reach of the tap at 3,0.
        Do("wait 0.5");
        Tap(3, 0);
        Vector3 stunned = enemy.transform.position;
        // One tap applies all four effects: the enemy is tinted, freeze halves speed 3 to 1.5,
        // curse sets Damage to 0, and stun holds it still for at least 0.3 s and ends by 1 s.
        Assert.Equal(new[] { "BleedFx", "FreezeFx", "StunFx", "CurseFx" }, Fx(enemy));
        Assert.NotEqual(Color.white, Tint(enemy));
        Assert.Equal(1.5f, enemy.Agent.speed);
        Assert.Equal(0, enemy.Damage);
        Do("wait 0.3");
        Assert.Equal(stunned, enemy.transform.position);
        Do("wait 0.7");
        Assert.NotEqual(stunned, enemy.transform.position);
        // A second tap renews bleed. Five seconds later every effect is gone, the tint is white,
        // and speed 3 and Damage 3 are back.
        Tap(3, 0);
        Do("wait 5");
        Assert.Empty(Fx(enemy));
        Assert.Equal(Color.white, Tint(enemy));
        Assert.Equal(3, enemy.Agent.speed);
        Assert.Equal(3, enemy.Damage);
    }

    [Fact]
    public void DeadEnemyDropsASoulThatFliesIntoThePortalFillsTheBarAndLevelsUp()
    {
        Arena("Sword");
        Scenes.Xp.XpToLvlUp = 10;
        Scenes.Xp.levelUpModifier = 2;
        Foe(3, 0, 10);
        Tap(3, 0);
        GameObject soul = Find("XpSoul");
        Assert.NotNull(soul);
        // The soul flies to the portal at the origin and is switched off there.
        Do("wait 1");
        Assert.False(soul.activeSelf);
        Assert.True(((Vector2)soul.transform.position).magnitude < 0.1f);
        Assert.Contains("bar XPBar: 0.50", Do("look"));

        // The second soul makes 5 + 5 = 10, reaching level 1, and levelUpModifier 2 doubles the
        // threshold to 20.
        Harvest(1);
        Assert.Equal(1, Scenes.Xp.currentLvl);
        Assert.Equal(20, Scenes.Xp.XpToLvlUp);
        Assert.Contains("text LevelText: \"Level 1\"", Do("look"));
    }

    [Fact]
    public void LevelUpPausesOnThreeCardsAndAPickAppliesItAndResumes()
    {
        Arena("Sword");
        // With exactly three cards in the pool, all three are offered.
        Scenes.Pool.upgradeDatas = Ups(UpgradeType.CritUnlock, UpgradeType.SwordDamage, UpgradeType.PortalHeal);
        Harvest(2);
        Assert.Contains("scene 1 (paused)", Do("look"));
        var titles = Enumerable.Range(1, 3).Select(i => Text("Card" + i + "Title")).ToList();
        // Card order is not fixed, so the titles are sorted and the crit card is found by its
        // title.
        Assert.Equal(new[] { "Critical Hits", "Mend the Portal", "Sharper Blade" }, titles.OrderBy(t => t));
        int crit = titles.IndexOf("Critical Hits") + 1;
        Assert.Equal("CritFont", Find("Card" + crit + "Title").GetComponent<TMP_Text>().font.name);

        // Hovering scales a card to 1.1, and leaving returns it to 1.
        Do("hover Card2", "wait 0.3");
        Assert.Equal(1.1f, Find("Card2").transform.localScale.x, 2);
        Do("leave Card2", "wait 0.3");
        Assert.Equal(1f, Find("Card2").transform.localScale.x, 2);

        Do("click Card" + crit, "wait 0.6");
        Assert.True(Scenes.Abilities.crit.isUnlocked);
        // Picking crit removes its card and appends CritChance and CritPower; time resumes and the
        // panel closes.
        Assert.Equal(Ups(UpgradeType.SwordDamage, UpgradeType.PortalHeal, UpgradeType.CritChance, UpgradeType.CritPower), Scenes.Pool.upgradeDatas);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("(paused)", Do("look"));
        Assert.Null(Find("UpgradePanel"));
    }

    [Fact]
    public void GuldanIdlesSummonsBehindAShieldThenFallsAndTheVictoryButtonLeadsToTheMenu()
    {
        Arena("Sword");
        ToBoss();
        Scenes.Xp.XpToLvlUp = 1000;
        var boss = Find("Guldan").GetComponent<GuldanBoss>();
        // Before the shield is up, a 10 damage tap lands: 500 to 490, shown as a bar of 0.98.
        Tap(7, 0);
        Assert.Equal(490, boss.Health);
        Assert.Null(Find("Shield"));
        Do("wait 0.5");
        Assert.Contains("bar BossBar: 0.98", Do("look"));

        // Two seconds in, the shield and the spawn indicator are up and taps do nothing; 1.2 s
        // later, three summons are alive.
        Do("wait 1.5");
        Assert.NotNull(Find("Shield"));
        Assert.NotNull(Find("SpawnIndicator"));
        Tap(7, 0);
        Assert.Equal(490, boss.Health);
        Do("wait 1.2");
        Assert.Equal(3, Living().Count);
        Assert.NotNull(Find("Shield"));

        // At 300 damage, each summon dies to one tap. With them dead the shield drops, and two
        // taps take Guldan from 490 through 190 to death.
        Scenes.Sword.damage = 300;
        KillAll(0);
        Do("wait 0.4");
        Assert.Null(Find("Shield"));
        Tap(7, 0);
        Tap(7, 0);
        Assert.True(boss.IsDead);
        Assert.True(Scenes.Parameters.guldanDefeted);
        // Guldan shrinks to scale 0 within 2.2 s; the victory title then types out, and its button
        // leads to the menu.
        Do("wait 2.2");
        Assert.Equal(0f, Find("GuldanVisuals").transform.localScale.x, 2);
        Do("wait 0.5");
        Assert.StartsWith("Guldan", Text("VictoryTitle"));
        Do("wait 2.5");
        Assert.Equal("Guldan is defeated!", Text("VictoryTitle"));
        Do("click VictoryButton", "wait 2");
        Assert.StartsWith("scene 0", Do("look"));
    }

    [Fact]
    public void LampBreaksOnItsThirdAcceptedHit()
    {
        Arena("Sword");
        // The taps are 0.35 s apart, then 0.65 s, then 0.65 s. The lamp survives three taps and
        // breaks on the fourth, so one of the first taps is not accepted.
        Tap(6, 3);
        Tap(6, 3);
        Do("wait 0.3");
        Tap(6, 3);
        Assert.NotNull(Find("Lamp"));
        Do("wait 0.3");
        Tap(6, 3);
        Assert.Null(Find("Lamp"));
    }

    [Fact]
    public void CritAndDebuffsNeverApplyLockedAndAlwaysAtChance100()
    {
        Arena("Hammer");
        foreach (var a in new[] { Scenes.Abilities.crit, Scenes.Abilities.bleed, Scenes.Abilities.freeze, Scenes.Abilities.stun, Scenes.Abilities.curse })
            a.chance = 100;
        BaseEnemy enemy = Foe(3, 1);
        // Chance 100 while locked gives a plain 15 with no effects and no tint.
        Tap(3, 0);
        Assert.Equal(new[] { "15 NormalFont" }, Popups());
        Assert.Empty(Fx(enemy));
        Assert.Equal(Color.white, Tint(enemy));

        Unlock(Scenes.Abilities.crit, Scenes.Abilities.bleed, Scenes.Abilities.freeze, Scenes.Abilities.stun, Scenes.Abilities.curse);
        Do("wait 0.6");
        // Once unlocked, a crit of 15 × 1.5 = 22.5 shows as 22, and all four effects are on.
        Tap(3, 0);
        Assert.Contains("22 CritFont", Popups());
        Assert.Equal(new[] { "BleedFx", "FreezeFx", "StunFx", "CurseFx" }, Fx(enemy));
    }

    [Fact]
    public void HammerChargeStrengthComesFromStaminaPaidAndRunningOutReleasesTheSwing()
    {
        Arena("Hammer");
        BaseEnemy enemy = Foe(3, 1);
        Do(Mouse(3, 0), "wait 0.1");
        // With 30 stamina, a three-second hold runs stamina out, which releases the swing by
        // itself for 97 to 99 damage; the later release deals nothing more.
        Scenes.Stamina.currentStamina = 30;
        Do("press Attack", "wait 3");
        Assert.InRange(enemy.Health, 901, 903);
        Assert.True(Scenes.Stamina.currentStamina <= 0);
        Do("release Attack", "wait 0.6");
        Assert.InRange(enemy.Health, 901, 903);
    }

    [Fact]
    public void BoltPiercingNTargetsHitsNPlusOne()
    {
        Arena("Crossbow");
        Scenes.Abilities.crit.chance = 100;
        // The enemies stand 1.5 apart on the bolt's line; crit chance 100 stays locked, so no hit
        // is a crit.
        List<BaseEnemy> row = new[] { 3f, 4.5f, 6f, 7.5f }.Select(x => Foe(x, 0)).ToList();
        Do(Mouse(9, 0), "wait 0.1", "press Attack", "release Attack", "wait 0.6");
        // An uncharged bolt hits only the first enemy, for 10. A 0.6 s charge hits three enemies
        // for 26 each and leaves the fourth at 1000.
        Assert.Equal(new[] { 990f, 1000, 1000, 1000 }, row.Select(e => (float)Mathf.RoundToInt(e.Health)));
        Do("press Attack", "wait 0.6", "release Attack", "wait 0.6");
        Assert.Equal(new[] { 964f, 974, 974, 1000 }, row.Select(e => (float)Mathf.RoundToInt(e.Health)));
    }

    [Fact]
    public void XpBelowTheThresholdWaitsOneLevelAPickupAndTheLevelTextFallsBack()
    {
        // An unknown token gives the fallback text "Lvl: 0".
        Scenes.Xp.lvlTextToken = "NO_SUCH_PHRASE";
        Arena("Sword");
        Assert.Contains("text LevelText: \"Lvl: 0\"", Do("look"));
        // 5 XP against a threshold of 6 gives no level, and time keeps running. The next 5 make
        // 10, reaching level 1, and currentXp becomes 0 because the extra 4 is not carried over.
        Scenes.Xp.XpToLvlUp = 6;
        Harvest(1);
        Assert.Equal(0, Scenes.Xp.currentLvl);
        Assert.Equal(5, Scenes.Xp.currentXp);
        Assert.Equal(1f, Time.timeScale);

        Scenes.Xp.lvlTextToken = "WAVE_INFO";
        Harvest(1);
        Assert.Equal(1, Scenes.Xp.currentLvl);
        Assert.Equal(0, Scenes.Xp.currentXp);
        // With WAVE_INFO, the level text is that phrase with its placeholders unfilled, followed
        // by the level.
        Assert.Contains("text LevelText: \"Wave {0} of {1} 1\"", Do("look"));
    }

    [Fact]
    public void HammerSpeedUpgradeIsAPercentAndALonePoolOffersOneCard()
    {
        Arena("Hammer");
        Scenes.Pool.upgradeDatas = Ups(UpgradeType.HammerSpeed);
        Foe(3, 1, 10);
        Tap(3, 0);
        Do("wait 2");
        // A pool of one card shows only Card1.
        Assert.Null(Find("Card2"));
        Assert.Null(Find("Card3"));
        Assert.Equal("Hammer swings take 90% of the time", Text("Card1Text"));
        Do("click Card1", "wait 0.6");
        // 0.18 and 0.315 are 90% of 0.2 and 0.35; the card stays in the pool after being picked.
        Assert.Equal(0.18f, Scenes.Hammer.normalAttackDuration, 4);
        Assert.Equal(0.315f, Scenes.Hammer.chargedAttackDuration, 4);
        Assert.Equal(Ups(UpgradeType.HammerSpeed), Scenes.Pool.upgradeDatas);
    }

    [Fact]
    public void GuldanShieldStopsAllButChargedHitsAndHisDeathEndsTheCycle()
    {
        Arena("Hammer");
        ToBoss();
        Scenes.Xp.XpToLvlUp = 1000;
        var boss = Find("Guldan").GetComponent<GuldanBoss>();
        // Two and a half seconds in, the shield is up: a tap leaves Guldan at 500, but a 0.5 s
        // charged hit takes 60 to 70.
        Do("wait 2.5");
        Assert.NotNull(Find("Shield"));
        Tap(7, -1);
        Assert.Equal(500, boss.Health);
        Do("press Attack", "wait 0.5", "release Attack", "wait 0.5");
        Assert.InRange(boss.Health, 430, 440);

        // A very large maxChargedDamage kills Guldan. The summons are then tapped down at dy -1,
        // and 2.5 s later he has shrunk to 0 and the spawn indicator is gone.
        Scenes.Hammer.maxChargedDamage = 10000;
        Do("press Attack", "wait 0.5", "release Attack", "wait 0.5");
        Assert.True(boss.IsDead);
        Assert.True(Scenes.Parameters.guldanDefeted);
        Scenes.Hammer.normalDamage = 1000;
        KillAll(-1);
        Do("wait 2.5");
        Assert.Equal(0f, Find("GuldanVisuals").transform.localScale.x, 2);
        Assert.Null(Find("SpawnIndicator"));
    }
}
