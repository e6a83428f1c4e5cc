/*
 * Tests zombie spawning, movement, attacks, death and reuse through the same scene helpers as the
 * weapon tests. Spawning is observed through the active children under zombiesRoot, which Active
 * counts. Attacks are checked through the NavMeshAgent speed, the "Attack" animator bool and the
 * player's health text. Death checks that the AI, animator and collider are turned off, the
 * ragdoll limbs become physical, and later the object is destroyed and replaced. Reactivating a
 * zombie must restore its limb pose, and kills are counted once per life toward the win panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// Jobs 8, 9 and 10: zombies spawn, attack and die, and the rules they rest on.
public class ZombieTests
{
    /// <summary>
    /// Counts only the active children, because inactive zombies stay under the root to be reused.
    /// </summary>
    static int Active(Scene s)
    {
        int n = 0;
        for (int i = 0; i < s.zombiesRoot.childCount; i++)
            if (s.zombiesRoot.GetChild(i).gameObject.activeSelf)
                n++;
        return n;
    }

    [Fact]
    public void GeneratorSpawnsAtStartThenEveryTimeSecondsUpToMaxGosAtHiddenPoints()
    {
        var s = Scene.Build();
        Engine.Frame();
        // One zombie is active after the first frame. A second appears between 3.9 and 4.1
        // seconds. After 12 more seconds there are 3, with 3 children in total, so the count stops
        // there.
        Assert.Equal(1, Active(s));
        float x = s.zombiesRoot.GetChild(0).position.x;
        Assert.True(x < 1, "a zombie in the open");
        Engine.Run(3.9f);
        Assert.Equal(1, Active(s));
        Engine.Run(0.2f);
        Assert.Equal(2, Active(s));
        Engine.Run(12);
        Assert.Equal(3, Active(s));
        Assert.Equal(3, s.zombiesRoot.childCount);
    }

    [Fact]
    public void SpawnPointsHiddenByAWallNoneWhenAllAreInViewOrOnTheFloorWithoutHitCollision()
    {
        var s = Play.Ready(0);
        var player = s.player.transform;
        // Over 10 tries the point named East is never chosen. Once the player moves to (-30, 1,
        // 30), no point qualifies and null is returned.
        for (int i = 0; i < 10; i++)
            Assert.NotEqual("East", s.spawnPoints.GetNearestPosition(player).name);
        player.position = new Vector3(-30, 1, 30);
        Assert.Null(s.spawnPoints.GetNearestPosition(player));

        // Turning hitCollision off makes a point available again, and the one returned sits at a
        // height of 1.5.
        s.spawnPoints.hitCollision = false;
        var point = s.spawnPoints.GetNearestPosition(player);
        Assert.Equal(1.5f, point.position.y, 3);
    }

    [Fact]
    public void ZombieWalksUpStopsWaitsAttacksAndGetsItsSpeedBackAndItsHandHurtsOnEntry()
    {
        var s = Play.Ready(0);
        var bot = Play.Zombie(s, 4);
        // BotAnimator is turned off so that only the walk and the hand triggers act. Within 0.8
        // seconds the zombie stops at z 1.4 to 1.5 with speed 0, faces yaw 180, and its hand has
        // already taken 10 from the player on contact.
        bot.GetComponent<BotAnimator>().enabled = false;
        var agent = bot.GetComponent<NavMeshAgent>();
        var animator = bot.GetComponent<Animator>();
        Engine.Run(0.8f);
        Assert.Equal(0, agent.speed);
        Assert.InRange(bot.transform.position.z, 1.4f, 1.5f);
        Assert.Equal(180, bot.transform.eulerAngles.y, 1);
        Assert.Equal("115/125", s.health.text);
        Assert.False(animator.GetBool("Attack"));
        // The Attack bool is still off at 0.8 seconds and on by 1.4. Once the player moves away,
        // it turns off again within 1.2 seconds, the speed returns to 3.5, and no further damage
        // is taken.
        Engine.Run(0.6f);
        Assert.True(animator.GetBool("Attack"));
        s.player.transform.position = new Vector3(0, 1, -20);
        Engine.Run(1.2f);
        Assert.False(animator.GetBool("Attack"));
        Assert.Equal(3.5f, agent.speed);
        Assert.Equal("115/125", s.health.text);
    }

    [Fact]
    public void ZombieWithoutAPathNeverAttacks()
    {
        var s = Play.Ready(0);
        var bot = Play.Zombie(s, 1.2f);
        // With AICharacterControl turned off, a zombie only 1.2 units away keeps its speed of 3.5
        // and never sets Attack.
        bot.GetComponent<AICharacterControl>().enabled = false;
        Engine.Run(2);
        Assert.Equal(3.5f, bot.GetComponent<NavMeshAgent>().speed);
        Assert.False(bot.GetComponent<Animator>().GetBool("Attack"));
    }

    [Fact]
    public void ZombieClawFiresInBurstsAndHurtsThePlayerWithItsFlashAtTheHit()
    {
        var s = Play.Ready(0);
        var bot = Play.Zombie(s, 3);
        // With the damage triggers off, only the claw can hurt the player. The claw's stepShoot
        // starts between 1 and 4, and its hits take 10 each, so health stays below 125 and ends in
        // a 5. Each hit flash lands at z 0.5 to 0.7.
        bot.SetDamageTriggers(false);
        Engine.Frame();
        Assert.InRange(bot.GetComponent<BotAnimator>().stepShoot, 1, 4);
        Engine.Run(3);
        Assert.True(s.player.health < 125 && s.player.health % 10 == 5);
        for (int i = 0; i < s.flashHit.transform.childCount; i++)
            Assert.InRange(s.flashHit.transform.GetChild(i).position.z, 0.5f, 0.7f);
    }

    [Fact]
    public void BotAnimatorAddAmmoStowsTheClawAndDrawsTheWeaponThatGotIt()
    {
        var s = Play.Ready(0);
        var bot = Play.Zombie(s, 10);
        Engine.Frame();
        var ba = bot.GetComponent<BotAnimator>();
        var spare = new Weapon
        {
            indexWeapon = 1, ammo = 0, allAmmo = 0, gunAnimator = ba.animator, gui_gun = new GameObject("SpareIcon"),
            meshRenderer_gun = new GameObject[0], textAmmoCount = new GameObject("SpareAmmo").AddComponent<Text>(),
        };
        ba.weapons = new[] { ba.weapons[0], spare };
        // Clearing isShot on the claw lets AddAmmo go ahead. AddAmmo starts stowing the claw and
        // marks the spare weapon as reloading. After 1.1 seconds the spare is current and
        // reaching, and after another 1.1 seconds it has loaded 12 of the 30 rounds, leaving 18.
        ba.weapons[0].isShot = false;
        ba.AddAmmo(1, 30);
        Assert.True(ba.CurrentWeaponIsRemove() && spare.isTimeReload);
        Engine.Run(1.1f);
        Assert.Same(spare, ba.GetCurrentWeapon());
        Assert.True(ba.CurrentWeaponIsReach());
        Engine.Run(1.1f);
        Assert.False(ba.CurrentWeaponIsReach());
        Assert.Equal(12, spare.ammo);
        Assert.Equal(18, spare.allAmmo);
    }

    [Fact]
    public void ShotToZeroTheZombieGoesRagdollIsDestroyedAndReplaced()
    {
        var s = Play.Ready(2);
        s.zombies.createGenerator = true;
        var bot = Play.Zombie(s, 6);
        s.weapons.OnShotUpClick();
        // The weapon from Ready(2) kills this zombie within 0.3 seconds. Its AI, agent, animator,
        // collider, BotAnimator and damage triggers are switched off, and TimeManager is switched
        // on.
        Engine.Run(0.3f);
        Assert.Equal(0, bot.health);
        Assert.True(bot.isDeath && bot.GetComponent<TimeManager>().enabled);
        Assert.False(bot.GetComponent<AICharacterControl>().enabled || bot.GetComponent<NavMeshAgent>().enabled ||
            bot.GetComponent<Animator>().enabled || bot.GetComponent<Collider>().enabled ||
            bot.GetComponent<BotAnimator>().enabled || bot.damageTriggers[0].activeSelf);
        // The ragdoll limbs stop being kinematic and their colliders are enabled.
        var leg = bot.rigdollState.rootTransform.GetChild(0);
        Assert.False(leg.GetComponent<Rigidbody>().isKinematic);
        Assert.True(leg.GetComponent<Collider>().enabled);
        // After 3.2 more seconds the zombie has been destroyed, which Unity's overloaded ==
        // reports as null. Within another second the generator has one active zombie again.
        Engine.Run(3.2f);
        Assert.True(bot == null);
        Engine.Run(1);
        Assert.Equal(1, Active(s));
    }

    [Fact]
    public void ReusedZombieComesBackWithItsLimbsWhereTheyWere()
    {
        var s = Play.Ready(0);
        var bot = Play.Zombie(s, 6);
        Engine.Frame();
        var leg = bot.rigdollState.rootTransform.GetChild(0);
        Vector3 pose = leg.localPosition;
        // Kill the zombie and move a limb. Turning the object off and on then puts the limb back
        // at its first-frame local position, makes it kinematic again, disables its collider and
        // clears isDeath.
        bot.Damage(100);
        Engine.Frame();
        leg.localPosition = new Vector3(3, 0, 0);
        bot.gameObject.SetActive(false);
        bot.gameObject.SetActive(true);
        Engine.Frame();
        Assert.Equal(pose, leg.localPosition);
        Assert.True(leg.GetComponent<Rigidbody>().isKinematic);
        Assert.False(leg.GetComponent<Collider>().enabled || bot.isDeath);
    }

    [Fact]
    public void MoreThanAThousandKillsShowTheWinPanelAndHitsOnADeadZombieCountNone()
    {
        var s = Play.Ready(0);
        var bot = Play.Zombie(s, 30);
        // Hitting an already dead zombie 1001 times counts as a single kill, so the end panel
        // stays hidden.
        for (int i = 0; i < 1001; i++)
            bot.Damage(100);
        Assert.False(s.menu.endPanel.activeSelf);
        // Reactivating the zombie after each kill lets every kill count. Going past a thousand
        // shows the end panel with the win message.
        for (int i = 0; i < 1001; i++)
        {
            bot.Damage(100);
            bot.gameObject.SetActive(false);
            bot.gameObject.SetActive(true);
        }
        Assert.True(s.menu.endPanel.activeSelf);
        Assert.Equal(s.menu.winMessage, s.menu.txtEnd.text);
    }
}
