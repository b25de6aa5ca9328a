// Menu, waves, enemies and the pause/lose panels, played through the start program's scenes and typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lean.Pool;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test drives the game through Do and searches the text it returns, so checked lines such as
/// "text WaveText: ..." or "scene 1 (paused)" must match the start program's output exactly.
/// </summary>
public class MenuAndEnemyTests : Play
{
    /// <summary>
    /// Scene 0 is the menu, 1 is the waves, and 2 is the level that Next leads to from the waves.
    /// </summary>
    static int SceneIndex => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// Unlike Find, which the tests expect to give null, First throws when no scene object has the
    /// name.
    /// </summary>
    static GameObject Any(string name) => Engine.SceneObjects.First(g => g.name == name);
    static Vector2 Pos(string name) => Any(name).transform.position;

    /// <summary>Sword run in scene 1; the waves spawn nothing unless the test keeps them.</summary>
    static void Arena(bool waves = false)
    {
        // This is set before Play is clicked, so the first wave has no enemy types to pick from
        // and spawns nothing.
        if (!waves) Scenes.Waves[0].possibleEnemies = new GameObject[0];
        // The wait covers the load: after choosing a weapon the game is still on scene 0 at 0.3 s
        // and on scene 1 by 1.1 s.
        Do("click Play", "click Sword", "wait 1.2");
        Assert.Equal(1, SceneIndex);
    }

    static BaseEnemy Spawn(GameObject prefab, float x, float y) =>
        LeanPool.Spawn(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<BaseEnemy>();

    /// <summary>Steps frame by frame until n enemies were seen, noting when and where each appeared.</summary>
    static void AwaitSpawns(List<(BaseEnemy enemy, float time, Vector2 at)> seen, int n)
    {
        // The loop runs at most 1200 frames; if fewer than n enemies appear, the assert below
        // fails with the count reached. Each enemy is recorded once, by reference, with the time
        // and position of the frame where it was first seen.
        for (int i = 0; i < 1200 && seen.Count < n; i++)
        {
            Engine.Step();
            foreach (var e in Engine.SceneObjects.Select(g => g.GetComponent<BaseEnemy>()).Where(e => e != null && seen.All(s => s.enemy != e)))
                seen.Add((e, Time.time, e.transform.position));
        }
        Assert.Equal(n, seen.Count);
    }

    /// <summary>
    /// The third argument makes the hit ignore the invulnerability window, so back-to-back Hurt
    /// calls all land. Kill's 1000 is far above the 50 health a full enemy has in the healer test.
    /// </summary>
    static void Hurt(BaseEnemy e, float damage) => e.TakeDamage(damage, false, true);
    static void Kill(BaseEnemy e) => Hurt(e, 1000);

    [Fact]
    public void StartProgramOpensOnTheMenu()
    {
        // The console is swapped for a writer and for a reader holding one look command. Main
        // returns once that input is used up, and the finally restores both so later tests write
        // to the real console.
        var output = new StringWriter();
        TextWriter savedOut = Console.Out;
        TextReader savedIn = Console.In;
        Console.SetOut(output);
        Console.SetIn(new StringReader("look\n"));
        try { Program.Main(); }
        finally { Console.SetOut(savedOut); Console.SetIn(savedIn); }
        // Carriage returns are dropped so the expected "\n" matches on any platform's line
        // endings.
        Assert.Contains("scene 0\ntext PlayLabel: \"Play\"", output.ToString().Replace("\r", ""));
        Assert.NotNull(SceneLoader.Instance);
        Assert.Null(Find("Fade"));
        Assert.Null(Find("Sword"));
    }

    [Fact]
    public void PlayResetsEveryAssetAndShowsTheWeapons()
    {
        // Every asset is changed first, so each assert after the Play click proves a reset rather
        // than a starting value.
        Scenes.Parameters.guldanDefeted = true;
        Scenes.Portal.currentHealth = 5;
        Scenes.Xp.currentXp = Scenes.Xp.currentLvl = 3;
        Scenes.Xp.XpToLvlUp = 99;
        Scenes.Sword.damage = Scenes.Crossbow.minDamage = Scenes.Hammer.normalDamage = 99;
        Scenes.Abilities.crit.isUnlocked = true;
        Scenes.Pool.upgradeDatas.Clear();
        Do("click Play");
        Assert.False(Scenes.Parameters.guldanDefeted);
        Assert.Equal(100, Scenes.Portal.currentHealth);
        Assert.Equal((0f, 0f, 5f), (Scenes.Xp.currentXp, Scenes.Xp.currentLvl, Scenes.Xp.XpToLvlUp));
        Assert.Equal((10f, 10f, 15f), (Scenes.Sword.damage, Scenes.Crossbow.minDamage, Scenes.Hammer.normalDamage));
        Assert.False(Scenes.Abilities.crit.isUnlocked);
        // These six are the base cards listed in PoolResetGivesAFreshCopyOfTheBaseCards.
        Assert.Equal(6, Scenes.Pool.upgradeDatas.Count);
        Assert.All(new[] { "Sword", "Crossbow", "Hammer" }, n => Assert.NotNull(Find(n)));
    }

    [Fact]
    public void ChoosingAWeaponFillsThePoolAndLoadsBehindItsOwnTransition()
    {
        Do("click Play");
        // The hammer transition halves rest 1200 units above and below their places at 270 and
        // -270 until a load slides them in.
        Assert.Equal(270 + 1200, Pos("HammerTop0").y, 1);
        Assert.Equal(-270 - 1200, Pos("HammerBottom1").y, 1);
        Do("click Hammer");
        Assert.Equal(CurrentWeaponType.Hammer, Scenes.Parameters.weaponType);
        var pool = Scenes.Pool.upgradeDatas.Select(u => u.type).ToList();
        // The chosen weapon's three cards are appended after the six base cards, hence Skip(6).
        Assert.Equal(new[] { UpgradeType.HammerDamage, UpgradeType.HammerSize, UpgradeType.HammerSpeed }, pool.Skip(6));
        Assert.NotNull(Find("HammerTransition"));
        Assert.NotNull(Find("Fade"));
        Assert.Null(Find("MeleeTransition"));
        // The game is still on the menu at 0.3 s and on the waves scene by 1.1 s. The halves stay
        // closed over the new scene, and 1.5 s later they are back out with the transition gone.
        Do("wait 0.3");
        Assert.Equal(0, SceneIndex);
        Do("wait 0.8");
        Assert.Equal(1, SceneIndex);
        Assert.True(Find("Hammer").GetComponent<HammerMovement>().enabled);
        Assert.Equal(270, Pos("HammerTop0").y, 1);
        Do("wait 1.5");
        Assert.Null(Find("HammerTransition"));
        Assert.Equal(270 + 1200, Pos("HammerTop0").y, 1);
    }

    [Fact]
    public void MenuTypesItsTextOnlyOnceGuldanIsBeaten()
    {
        Do("wait 3");
        // Before Guldan is beaten, three seconds on the menu leave the text empty.
        Assert.Equal("", Any("MenuText").GetComponent<TMPro.TMP_Text>().text);
        Scenes.Parameters.guldanDefeted = true;
        // Reloading the menu makes it read the flag again.
        SceneManager.LoadNow(0);
        Do("wait 1");
        string part = Any("MenuText").GetComponent<TMPro.TMP_Text>().text;
        // Here the typed part is the expected prefix and the full sentence is the actual value.
        // One second in, 10 to 30 characters have appeared, and two more seconds finish the
        // sentence.
        Assert.StartsWith(part, "Guldan is beaten. The portal stands, for now.");
        Assert.InRange(part.Length, 10, 30);
        Assert.Contains("text MenuText: \"Guldan is beaten. The portal stands, for now.\"", Do("wait 2", "look"));
    }

    [Fact]
    public void MenuExtrasIdleTheWeaponsPlayTheStoryAndReadTheDropdowns()
    {
        Do("click Play", "wait 0.1");
        Transform picture = Find("SwordPicture").transform;
        (Vector3 p, Vector3 r) = (picture.localPosition, picture.localEulerAngles);
        // Half a second of idling must move and turn the picture while its height stays between 0
        // and 10.
        Do("wait 0.5");
        Assert.NotEqual(p, picture.localPosition);
        Assert.NotEqual(r, picture.localEulerAngles);
        Assert.InRange(picture.localPosition.y, 0, 10);

        // A Next clicked one second into the story does not reach the second slide; three seconds
        // later the first slide's text is complete.
        Do("click Story", "wait 1", "click Next");
        Assert.Null(Find("Slide2"));
        Do("wait 3");
        Assert.Contains("text Slide1Text: \"The portal is the last gate between our world and the dark.\"", Do("look"));
        string look = Do("click Next", "wait 8", "look");
        Assert.Null(Find("Slide1"));
        Assert.Contains("text GuldanText: \"Guldan: Your gate will fall, and my horde will pour through it!\"", look);
        Assert.Contains("text FinalText: \"Take up a weapon and defend the portal.\"", look);
        Assert.Equal(Vector3.zero, Find("GuldanIcon").transform.localPosition);
        Do("click Exit", "wait 1");
        Assert.Null(Find("StoryPanel"));

        // Choosing one dropdown alone gives the error; with both chosen, the result lists them as
        // "2 - 1".
        Assert.Contains("text DropdownResult: \"Error: Please make a selection\"", Do("select Dropdown1 2", "click Check", "look"));
        Assert.Contains("text DropdownResult: \"Selected values:\\n2 - 1\"", Do("select Dropdown2 1", "click Check", "look"));
    }

    [Fact]
    public void WavesSpawnAtThePointsFollowOneAnotherAndEndInVictory()
    {
        Arena(waves: true);
        Assert.Contains("text WaveText: \"Wave 1 of 2\"", Do("look"));
        var points = Engine.SceneObjects.Where(g => g.name == "SpawnPoint").Select(g => (Vector2)g.transform.position).ToList();
        var seen = new List<(BaseEnemy enemy, float time, Vector2 at)>();
        // total counts every enemy seen so far, so Skip keeps only the last totalEnemyCount
        // entries, the enemies this wave brought. Each of them must have appeared on a spawn point
        // and come from one of the wave's prefabs.
        void Spawned(int wave, int total)
        {
            AwaitSpawns(seen, total);
            Assert.All(seen.Skip(total - Scenes.Waves[wave].totalEnemyCount), s =>
            {
                Assert.Contains(s.at, points);
                Assert.Contains(s.enemy.name, Scenes.Waves[wave].possibleEnemies.Select(p => p.name));
            });
        }
        Spawned(0, 3);
        // Clearing wave 1 brings up the wave 2 text within 2.1 s.
        seen.ForEach(s => Kill(s.enemy));
        Assert.Contains("text WaveText: \"Wave 2 of 2\"", Do("wait 2.1", "look"));
        Spawned(1, 7);
        // While wave 2's enemies are alive, a full second passes without the victory text.
        Do("wait 1");
        Assert.DoesNotContain("beaten", Do("look"));
        seen.ForEach(s => Kill(s.enemy));
        // Victory keeps scene 1 loaded for a moment; three seconds later scene 2 has loaded.
        Assert.Contains("text WaveText: \"The waves are beaten!\"", Do("wait 1", "look"));
        Assert.Equal(1, SceneIndex);
        Do("wait 3");
        Assert.Equal(2, SceneIndex);
    }

    [Fact]
    public void EnemyWalksToThePortalAndStrikesItUntilTheGameIsLost()
    {
        Arena();
        Scenes.Portal.currentHealth = 7;
        var enemy = Spawn(Scenes.EnemyPrefab, 6, 0);
        // The loop steps until the first strike lands: 7 - 3 = 4. The enemy has stopped between x
        // 2 and 2.3, short of the portal.
        for (int i = 0; i < 300 && Scenes.Portal.currentHealth == 7; i++) Engine.Step();
        Assert.Equal(4, Scenes.Portal.currentHealth);
        Assert.InRange(enemy.transform.position.x, 2f, 2.3f);
        // No second strike lands within 0.9 s, but one lands by 1.05 s; the bar shows 4 of 100 as
        // 0.04.
        Do("wait 0.9");
        Assert.Equal(4, Scenes.Portal.currentHealth);
        Assert.Contains("bar PortalBar: 0.04", Do("look"));
        Do("wait 0.15");
        Assert.Equal(1, Scenes.Portal.currentHealth);
        // The third strike takes health from 1 below zero. The lose panel is up within a second,
        // but time keeps running about another second before timeScale drops to 0.
        Do("wait 1");
        Assert.NotNull(Find("LosePanel"));
        Assert.Equal(1, Time.timeScale);
        Do("wait 1.1");
        Assert.Equal(0, Time.timeScale);
        Assert.StartsWith("scene 1 (paused)", Do("look"));
    }

    [Fact]
    public void HealerHealsHurtAlliesInRangeEveryHealRate()
    {
        Arena();
        // The healer stands at 7,0: near and topped are 1 unit from it, and far is 14 units away.
        // Full health is 50, so the hits leave near at 50 - 30 = 20 and topped at 45.
        Spawn(Scenes.HealerPrefab, 7, 0);
        BaseEnemy near = Spawn(Scenes.EnemyPrefab, 7, 1), topped = Spawn(Scenes.EnemyPrefab, 7, -1), far = Spawn(Scenes.EnemyPrefab, -7, 0);
        Engine.Step();
        Hurt(near, 30);
        Hurt(topped, 5);
        Hurt(far, 30);
        // No heal has come by 2.8 s. By 3.2 s, near gains 10 (20 to 30), topped is capped at 50
        // instead of 55, and far is out of range and stays at 20.
        Do("wait 2.8");
        Assert.Equal((20f, 45f, 20f), (near.Health, topped.Health, far.Health));
        Do("wait 0.4");
        Assert.Equal((30f, 50f, 20f), (near.Health, topped.Health, far.Health));
    }

    [Fact]
    public void SpeedBufferSpeedsUpEnemiesInRangeAndGivesTheSpeedBack()
    {
        Arena();
        var buffer = Spawn(Scenes.BufferPrefab, 7, 0);
        BaseEnemy near = Spawn(Scenes.EnemyPrefab, 8, 2), far = Spawn(Scenes.EnemyPrefab, -7, 0);
        Engine.Step();
        // Base speed is 3, and a buffer in range multiplies it by 1.5 to give 4.5. The buffer does
        // not buff itself or the enemy at -7,0.
        Assert.Equal((4.5f, 3f, 3f), (near.Agent.speed, far.Agent.speed, buffer.Agent.speed));
        // Leaving the range gives the speed back on the next frame, and coming back restores the
        // buff.
        near.transform.position = new Vector3(-8, -4);
        Engine.Step();
        Assert.Equal(3f, near.Agent.speed);
        near.transform.position = buffer.transform.position + Vector3.up;
        Engine.Step();
        Assert.Equal(4.5f, near.Agent.speed);
        var second = Spawn(Scenes.BufferPrefab, 8, 3);
        Engine.Step();
        // Two buffers stack: 3 × 1.5 × 1.5 = 6.75. With both killed, the speed is back to 3 within
        // a second.
        Assert.Equal(6.75f, near.Agent.speed);
        Kill(buffer);
        Kill(second);
        Do("wait 1");
        Assert.Equal(3f, near.Agent.speed);
    }

    [Fact]
    public void KamikazeExplodesAtThePortalOrOnDeath()
    {
        Arena();
        // The sword is parked at 3,3 so the test can see the blast throw it.
        Do("mouse 3 3", "wait 0.1");
        var boom = Spawn(Scenes.KamikazePrefab, 5, 0);
        var behind = Spawn(Scenes.EnemyPrefab, 5.6f, 0);
        // The kamikaze walking from 5,0 blows up at the portal for 15 damage, taking it from 100
        // to 85. On the next frame the sword is over 5 units from 3,3, and the enemy behind has
        // its agent off while it is thrown.
        for (int i = 0; i < 120 && !boom.IsDead; i++) Engine.Step();
        Assert.Equal(85, Scenes.Portal.currentHealth);
        Engine.Step();
        Assert.True(Vector2.Distance(Find("Sword").transform.position, new Vector2(3, 3)) > 5);
        Assert.False(behind.Agent.enabled);
        // 0.45 s later, the thrown enemy has its agent back on and is walking, at an x between 4.5
        // and 4.9.
        Do("wait 0.45");
        Assert.InRange(behind.transform.position.x, 4.5f, 4.9f);
        Assert.True(behind.Agent.enabled && !behind.Agent.isStopped);

        var second = Spawn(Scenes.KamikazePrefab, -8, 4);
        var neighbour = Spawn(Scenes.EnemyPrefab, -8, 3);
        // A kamikaze killed far from the portal still throws its neighbour, but the portal stays
        // at 85.
        Kill(second);
        Assert.Equal(85, Scenes.Portal.currentHealth);
        Assert.False(neighbour.Agent.enabled);
    }

    [Fact]
    public void PauseKeyAndPausePanelButtons()
    {
        Arena();
        var enemy = Spawn(Scenes.EnemyPrefab, 8, 4);
        // One press and release opens the pause panel, disables the sword's movement, and freezes
        // the enemy for the second waited.
        Do("press Pause", "release Pause");
        Assert.NotNull(Find("PausePanel"));
        Assert.False(Find("Sword").GetComponent<SwordMovement>().enabled);
        Vector3 at = enemy.transform.position;
        Assert.StartsWith("scene 1 (paused)", Do("wait 1", "look"));
        Assert.Equal(at, enemy.transform.position);
        Do("click Resume", "wait 0.5");
        Assert.Null(Find("PausePanel"));
        Assert.NotEqual(at, enemy.transform.position);
        Assert.True(Find("Sword").GetComponent<SwordMovement>().enabled);
        // Two toggles in a row leave the game unpaused at timeScale 1.
        Do("press Pause", "release Pause", "press Pause", "release Pause");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1, Time.timeScale);

        // Restart from the pause panel reloads scene 1 with time running, and the enemy spawned
        // before the reload no longer exists.
        Assert.Contains("loaded scene 1", Do("press Pause", "release Pause", "click Restart", "wait 0.1"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(enemy == null);
        // Next goes from scene 1 to scene 2, and from scene 2 back to the menu.
        Do("press Pause", "release Pause", "click Next", "wait 1.2");
        Assert.Equal(2, SceneIndex);
        Assert.Equal(1, Time.timeScale);
        Do("press Pause", "release Pause", "click Next", "wait 0.1");
        Assert.Equal(0, SceneIndex);
    }

    [Fact]
    public void LosePanelRestartGivesAMovingLevelAndMenuLeaves()
    {
        Arena();
        // The portal at 1 takes 5 damage, so within 1.2 s the lose panel is up and time is
        // stopped.
        void Lose()
        {
            Scenes.Portal.currentHealth = 1;
            Find("Portal").GetComponent<Portal>().TakeDamage(5);
            Do("wait 1.2");
            Assert.NotNull(Find("LosePanel"));
            Assert.Equal(0, Time.timeScale);
        }
        Lose();
        Do("click Restart", "wait 0.1");
        Assert.Equal((1, 1f), (SceneIndex, Time.timeScale));
        Assert.Null(Find("LosePanel"));
        // Restart brings the portal back to 100, and the enemy spawned at x 8 moves within half a
        // second, which shows time is running again.
        Assert.Equal(100f, Scenes.Portal.currentHealth);
        var enemy = Spawn(Scenes.EnemyPrefab, 8, 4);
        Do("wait 0.5");
        Assert.True(enemy.transform.position.x < 7.5f);
        Lose();
        Do("click Menu", "wait 1.2");
        Assert.Equal((0, 1f), (SceneIndex, Time.timeScale));
    }

    [Fact]
    public void InvulnerabilityDropsHitsInsideTheWindowButNotIgnoringOnes()
    {
        Arena();
        var enemy = Spawn(Scenes.EnemyPrefab, 8, 4);
        Engine.Step();
        var portal = Find("Portal").GetComponent<Portal>();
        // The same timing checks run on an enemy and on the portal, each paired with a function
        // that reads its health.
        foreach (var (target, health) in new (IDamageable, Func<float>)[] { (enemy, () => enemy.Health), (portal, () => Scenes.Portal.currentHealth) })
        {
            float start = health();
            target.TakeDamage(10, false);
            // A second hit at the same moment is dropped, so only 10 is lost.
            target.TakeDamage(10, false);
            Assert.Equal(start - 10, health());
            Do("wait 0.3");
            // At 0.3 s, a hit that ignores the window still lands; at 0.45 s, a normal hit lands
            // again.
            target.TakeDamage(5, false, true);
            Assert.Equal(start - 15, health());
            Do("wait 0.15");
            target.TakeDamage(10, false);
            Assert.Equal(start - 25, health());
        }
    }

    [Fact]
    public void SpawnDelayFollowsTheCurveWithAFloor()
    {
        // The rate and the curve are set on the asset before the run starts.
        Scenes.Waves[0].baseSpawnRate = 50;
        Scenes.Waves[0].spawnRateCurve = AnimationCurve.Linear(0, 0, 1, 0.3f);
        Arena(waves: true);
        var seen = new List<(BaseEnemy enemy, float time, Vector2 at)>();
        AwaitSpawns(seen, 3);
        // The first gap is about 2 s and the next is about 0.2 s, the floor the test name refers
        // to.
        Assert.InRange(seen[1].time - seen[0].time, 1.98f, 2.04f);
        Assert.InRange(seen[2].time - seen[1].time, 0.19f, 0.24f);
    }

    [Fact]
    public void PoolResetGivesAFreshCopyOfTheBaseCards()
    {
        Do("click Play");
        // Clearing the live pool and clicking Play again must give back all six base cards in
        // order, so the reset refills the pool from the base cards.
        Scenes.Pool.upgradeDatas.Clear();
        Do("click Play");
        Assert.Equal(new[] { UpgradeType.PortalHeal, UpgradeType.CritUnlock, UpgradeType.BleedUnlock, UpgradeType.StunUnlock,
            UpgradeType.FreezeUnlock, UpgradeType.CurseUnlock }, Scenes.Pool.upgradeDatas.Select(u => u.type));
    }

    [Fact]
    public void SceneLoaderWithoutATransitionForTheWeaponLogsAndStays()
    {
        Do("click Play");
        // The Crossbow button is given a weapon type with no transition of its own. Clicking it
        // logs an error from SceneLoader, and three seconds later the menu is still loaded with no
        // fade.
        Scenes.Set(Find("Crossbow").GetComponent<WeaponChooseButton>(), "weaponType", (CurrentWeaponType)7);
        Assert.Contains("[error] SceneLoader", Do("click Crossbow", "wait 3"));
        Assert.Equal(0, SceneIndex);
        Assert.Null(Find("Fade"));
    }
}
