/*
 * Tests the player's weapon controller through a built scene. Each test gets a scene from
 * Play.Ready with a starting weapon, presses the same click handlers the UI would, advances time
 * with Engine.Run or Engine.Frame, and then reads health, the ammo text, animator flags and the
 * pooled effect objects. The timings matter: switching, reloading and shot cooldowns finish only
 * after enough simulated seconds, so every wait is sized to land before or after a state change.
 * The last tests check the shared rules under these jobs: blocking during busy states, reserve
 * caps, tag-based hit effects and the object pool.
 */
using UnityEngine;
using Xunit;

// Jobs 1 to 5: fire, reload, aim, switch, pickups, and the weapon rules they rest on.
public class WeaponTests
{
    [Fact]
    public void PistolShotHurtsTheBotCountsDownAndItsBulletAndEffectsGoBackToTheirPools()
    {
        var s = Play.Ready(1);
        var bot = Play.Zombie(s, 5);
        s.weapons.OnShotUpClick();
        // One shot at a bot 5 units ahead takes its health to 80, and the magazine text drops from
        // 12 to 11.
        Assert.Equal(80, bot.health);
        Assert.Equal("11", s.ammo.text);
        GameObject bullet = Play.Child(s.bullets), blood = Play.Child(s.bloodHit), flash = Play.Child(s.flashShot);
        Assert.True(bullet.activeSelf && blood.activeSelf && flash.activeSelf);
        // The bullet's AmmoFly end point is compared on z to two decimals, so it records where the
        // ray stopped.
        Assert.Equal(4.6f, bullet.transform.GetChild(0).GetComponent<AmmoFly>().endPoint.z, 2);

        // After 0.4 seconds the bullet, blood and muzzle flash are all inactive again, which is
        // how the pools know they are free.
        Engine.Run(0.4f);
        Assert.False(bullet.activeSelf || blood.activeSelf || flash.activeSelf);

        // Lowering the bot by 0.2 makes the next hit take it from 80 to 40, and the single child
        // under the bullet pool shows the inactive bullet was reused rather than a second one
        // created.
        bot.transform.position = new Vector3(0, -0.2f, 5);
        s.weapons.OnShotUpClick();
        Assert.Equal(40, bot.health);
        Assert.Equal(1, s.bullets.transform.childCount);
    }

    [Fact]
    public void ReloadRefillsTheMagazineFromTheReserveAfterTimeReload()
    {
        var s = Play.Ready(1);
        s.weapons.OnShotUpClick();
        Engine.Run(0.4f);
        s.weapons.OnShotUpClick();
        Engine.Run(0.4f);
        s.weapons.OnReloadUPClick();
        // After two shots the magazine is at 10. It still reads 10 at 0.9 seconds into the reload
        // and 12 by 1.1, so the refill happens only when the reload time ends. The reserve goes
        // from 40 to 38 because only the two spent rounds are taken.
        Engine.Run(0.9f);
        Assert.Equal("10", s.ammo.text);
        Engine.Run(0.2f);
        Assert.Equal("12", s.ammo.text);
        Assert.Equal(38, s.weapons.GetCurrentWeapon().allAmmo);
    }

    [Fact]
    public void AimTogglesTheHudAndZoomAndOnTheRifleItsSightAndPanel()
    {
        var s = Play.Ready(1);
        s.weapons.OnAimClick();
        // Aiming sets the controller flag and the "iam" bool on both the gun and zoom animators
        // and hides the HUD. A second click undoes this.
        Assert.True(s.controller.isAim && s.gunAnimator.GetBool("iam") && s.zoomAnimator.GetBool("iam"));
        Assert.False(s.hud.activeSelf);
        s.weapons.OnAimClick();
        Assert.True(s.hud.activeSelf);

        s.weapons.NextWeapon();
        // The 3.5 second wait lets the switch finish, because an aim click during a switch is
        // refused, as the blocking test shows.
        Engine.Run(3.5f);
        s.weapons.OnAimClick();
        var scope = s.weapons.GetCurrentWeapon().aimOpticalPricel;
        Assert.True(scope.activeSelf && s.zoomAnimator.GetBool("zoomx5"));
        Assert.False(s.weaponPanel.activeSelf);
    }

    [Fact]
    public void NextStowsTheKnifeThenDrawsShowsAndReloadsThePistol()
    {
        var s = Play.Ready(0);
        var weapons = s.weapons.weapons;
        s.weapons.NextWeapon();
        // The 0.52 second wait falls inside the draw. The old weapon's mesh is already hidden, the
        // new one is shown and still reaching, and the pistol's animator controller has been
        // swapped onto the gun animator.
        Engine.Run(0.52f);
        Assert.False(weapons[0].meshRenderer_gun[0].activeSelf);
        Assert.True(weapons[1].meshRenderer_gun[0].activeSelf && s.weapons.CurrentWeaponIsReach());
        Assert.Same(weapons[1].runtimeAnimatorController, s.gunAnimator.runtimeAnimatorController);
        Assert.Equal("12", s.ammo.text);
        // 0.6 seconds later the reach has ended and the pistol has moved on to reloading.
        Engine.Run(0.6f);
        Assert.False(s.weapons.CurrentWeaponIsReach());
        Assert.True(s.weapons.CurrentWeponIsReload());
        Assert.Equal("Pistol", s.weapons.GetCurrentWeapon().name);
    }

    [Fact]
    public void PickupsHealUpToMaxHealthAndGiveThePistolAmmo()
    {
        var s = Play.Ready(0);
        // Damage(30) followed by walking onto the medkit gives 125/125, so healing stops at the
        // maximum. The medkit is deactivated once it has been used.
        s.player.Damage(30);
        s.player.transform.position = new Vector3(5, 1, 5);
        Engine.Frame();
        Assert.Equal("125/125", s.health.text);
        Assert.False(s.medkit.gameObject.activeSelf);

        s.player.transform.position = new Vector3(-5, 1, 5);
        Engine.Frame();
        // The ammo box raises the pistol's reserve to 90 and deactivates itself. After 0.6 seconds
        // the pistol is the current weapon, even though the scene started on weapon 0.
        Assert.Equal(90, s.weapons.weapons[1].allAmmo);
        Assert.False(s.ammoBox.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.Equal("Pistol", s.weapons.GetCurrentWeapon().name);
    }

    [Fact]
    public void BurstFiresWhileShoteRoundsFreeWithInfiniteAmmoAndShotgunPelletsUseOneRound()
    {
        var s = Play.Ready(2);
        s.weapons.OnShotUpClick();
        // A single click on this weapon keeps firing for up to 0.5 seconds, leaving "27" and no
        // shot in progress.
        Engine.Run(0.5f);
        Assert.Equal("27", s.ammo.text);
        Assert.False(s.weapons.CurrentWeaponIsShoot());

        var rifle = s.weapons.GetCurrentWeapon();
        // With isInfinityAmmo set, a second burst leaves the count at 27.
        rifle.isInfinityAmmo = true;
        s.weapons.OnShotUpClick();
        Engine.Run(0.5f);
        Assert.Equal("27", s.ammo.text);
        rifle.isInfinityAmmo = false;
        rifle.shotGunEffect = true;
        rifle.shotGunParticle = 5;
        var bot = Play.Zombie(s, 5);
        bot.health = 1000;
        // In shotgun mode, 5 pellets at 35 damage each take 1000 down to 825 but spend only one
        // round, so the text goes from 27 to 26.
        s.weapons.OnShotUpClick();
        Assert.Equal(1000 - 5 * 35, bot.health);
        Assert.Equal("26", s.ammo.text);

        rifle.accuracy = 0.1f;
        rifle.shotGunParticle = 20;
        // The bot is disabled so the 20 pellets fly freely. With accuracy 0.1, every pellet's end
        // point must stay within x of plus or minus 1.1 and y from 0.4 to 2.6.
        bot.gameObject.SetActive(false);
        Engine.Run(0.5f);
        s.weapons.OnShotUpClick();
        for (int i = 0; i < s.bullets.transform.childCount; i++)
        {
            Vector3 end = s.bullets.transform.GetChild(i).GetChild(0).GetComponent<AmmoFly>().endPoint;
            Assert.InRange(end.x, -1.1f, 1.1f);
            Assert.InRange(end.y, 0.4f, 2.6f);
        }
    }

    [Fact]
    public void KnifeThatHitsNothingSpawnsNothingAndOneThatHitsHurts()
    {
        var s = Play.Ready(0);
        // A knife swing that hits nothing creates no children in the hit-flash or blood pools.
        s.weapons.OnShotUpClick();
        Assert.Equal(0, s.flashHit.transform.childCount + s.bloodHit.transform.childCount);
        Engine.Run(0.6f);
        var bot = Play.Zombie(s, 1.5f);
        // After the 0.6 second cooldown, a swing at a bot 1.5 units away leaves it at 50 and shows
        // blood.
        s.weapons.OnShotUpClick();
        Assert.Equal(50, bot.health);
        Assert.True(Play.Child(s.bloodHit).activeSelf);
    }

    [Fact]
    public void EmptyMagazineAsksForAReloadAndAShortReserveLoadsWhatItHolds()
    {
        var s = Play.Ready(1);
        var pistol = s.weapons.GetCurrentWeapon();
        pistol.ammo = 1;
        s.weapons.OnShotUpClick();
        Engine.Run(0.4f);
        // Firing the last round starts a reload on its own within 0.4 seconds. The reload fills 12
        // from a reserve of 40, leaving 28.
        Assert.True(pistol.isTimeReload && s.gunAnimator.GetBool("reload"));
        Engine.Run(1);
        Assert.Equal(12, pistol.ammo);
        Assert.Equal(28, pistol.allAmmo);

        pistol.ammo = 0;
        // Calling Shot directly with an empty magazine starts a reload instead of firing.
        pistol.Shot(false, Vector3.zero);
        Assert.True(pistol.isTimeReload);
        Engine.Run(1.1f);
        pistol.ammo = 4;
        pistol.allAmmo = 5;
        // With 4 loaded and 5 in reserve, the reload can only add 5, giving 9 and an empty
        // reserve. A further Reload with no reserve does not start.
        pistol.Reload();
        Engine.Run(1.1f);
        Assert.Equal(9, pistol.ammo);
        Assert.Equal(0, pistol.allAmmo);
        pistol.Reload();
        Assert.False(pistol.isTimeReload);
        // AddAmmo(200) caps the reserve at 100. Because the magazine holds 9 of 12, it also starts
        // a reload.
        pistol.AddAmmo(200);
        Assert.Equal(100, pistol.allAmmo);
        Assert.True(pistol.isTimeReload);
    }

    [Fact]
    public void BlockedWeaponRefusesShotAimReloadAndPickup()
    {
        var s = Play.Ready(1);
        // The second click comes while the first shot is still running. It, the aim and the
        // 50-round pickup are all refused, so the text stays at 11, aim stays off, the reserve
        // stays at 40 and no switch begins.
        s.weapons.OnShotUpClick();
        s.weapons.OnShotUpClick();
        s.weapons.OnAimClick();
        s.weapons.AddAmmo(1, 50);
        Assert.Equal("11", s.ammo.text);
        Assert.False(s.controller.isAim);
        Assert.Equal(40, s.weapons.GetCurrentWeapon().allAmmo);
        Assert.False(s.weapons.CurrentWeaponIsRemove());
    }

    [Fact]
    public void AmmoShotTagRules()
    {
        var s = Play.Ready(1);
        var bot = Play.Zombie(s, 5, 0.3f);
        Engine.Run(0.1f);
        // This bot is hit for the usual 20, but the hit shows a flash and no blood, so the effect
        // chosen depends on what was struck, not on the damage.
        s.weapons.OnShotUpClick();
        Assert.Equal(80, bot.health);
        Assert.True(Play.Child(s.flashHit).activeSelf);
        Assert.Equal(0, s.bloodHit.transform.childCount);

        s.player.transform.position = new Vector3(0, 1, 1);
        // The zombie's claw weapon is fired straight at the player along a ray pointing back
        // toward z 1. The last argument, ~0, is a layer mask with every bit set. The player drops
        // from 125 to 115.
        bot.GetComponent<BotAnimator>().weapons[0].ammoShot.OnShot(new Ray(new Vector3(0, 1.5f, 2.9f), -Vector3.forward), bot.GetComponent<AudioSource>(), bot.transform, Vector3.zero, ~0);
        Assert.Equal("115/125", s.health.text);
    }

    [Fact]
    public void PoolReusesInactiveObjectsAndDropsDestroyedOnes()
    {
        var s = Play.Ready(0);
        var first = s.flashHit.GetObject();
        // GetObject keeps returning the same pooled object while it is inactive. Once that object
        // is active, a new one is created.
        Assert.Same(first, s.flashHit.GetObject());
        first.SetActive(true);
        var second = s.flashHit.GetObject();
        Assert.NotSame(first, second);
        // After the second object is destroyed and a frame passes, the pool holds only the first
        // object plus one new one, so destroyed entries are dropped rather than handed out.
        Object.Destroy(second);
        Engine.Frame();
        s.flashHit.GetObject();
        Assert.Equal(2, s.flashHit.transform.childCount);
    }
}
