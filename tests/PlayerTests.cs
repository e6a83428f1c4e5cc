/*
 * Drives the example scene from Play.Ready through hurt, death, replay, movement, touch look and
 * item spin. Input goes in through CrossPlatformInputManager.SetAxis and Input.touches, and time
 * advances with Engine.Frame and Engine.Run. Assertions read the health text, Animator state,
 * panel and component flags, material slots and angles. Run amounts bracket timed events, such as
 * 2.9 and then 0.2 around the lose panel's three seconds.
 */
using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// Jobs 6, 7, 11, 12 and 14: hurt, death and lose panel, replay, move, touch look, spin.
public class PlayerTests
{
    [Fact]
    public void HurtThenDeathShowsTheDeathViewAndThreeSecondsLaterTheLosePanel()
    {
        var s = Play.Ready(0);
        // Maximum health is 125: 100 damage leaves 25, and 30 more shows 0 rather than -5.
        s.player.Damage(100);
        Assert.Equal("25/125", s.health.text);
        Assert.True(s.cameraAnimator.GetBool("IsDamageTime"));
        s.player.Damage(30);
        Assert.Equal("0/125", s.health.text);
        Assert.Same(s.player.dieRuntimeAnimatorController, s.cameraAnimator.runtimeAnimatorController);
        Assert.True(s.cameraAnimator.GetBool("IsDie"));
        Assert.False(s.controller.enabled || s.weapons.enabled);
        Engine.Run(2.9f);
        Assert.False(s.menu.endPanel.activeSelf);
        Engine.Run(0.2f);
        Assert.True(s.menu.endPanel.activeSelf);
        Assert.Equal(s.menu.loseMessage, s.menu.txtEnd.text);
    }

    [Fact]
    public void DeadPlayerIgnoresHitsAndMedkitsCapAtMaxHealth()
    {
        var s = Play.Ready(0);
        s.player.Damage(200);
        s.player.Damage(10);
        Assert.Equal(0, s.player.health);
        s.player.PickMedKit(500);
        Assert.Equal("125/125", s.health.text);
    }

    [Fact]
    public void ReplayRestoresThePlayerWhoBlinksIgnoringHitsUntilTheMaterialsComeBack()
    {
        var s = Play.Ready(0);
        s.player.Damage(200);
        Engine.Run(3.1f);
        s.menu.OnReplayClick();
        Assert.False(s.menu.endPanel.activeSelf);
        Assert.Equal("125/125", s.health.text);
        Assert.True(s.controller.enabled && s.weapons.enabled && s.player.blinking.enabled);
        Assert.Same(s.player.noDieRuntimeAnimatorController, s.cameraAnimator.runtimeAnimatorController);
        var blink = s.player.blinking.blinkingData[0].blinkingMaterials[0];
        Assert.Same(blink, s.hands.sharedMaterials[0]);
        Engine.Run(0.5f);
        Assert.InRange(blink.color.a, 0.19f, 0.3f);
        s.player.Damage(50);
        Assert.Equal("125/125", s.health.text);

        // Together with the earlier 0.5, blinking ends within 5.1 of replay, after which damage
        // counts again: 125 - 50 = 75.
        Engine.Run(4.6f);
        Assert.False(s.player.blinking.enabled);
        Assert.Same(s.skin, s.hands.sharedMaterials[0]);
        s.player.Damage(50);
        Assert.Equal("75/125", s.health.text);
    }

    [Fact]
    public void MoveDrivesTheAnimatorsAndRunningFromAhead04WidensTheSpread()
    {
        var s = Play.Ready(1);
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        Engine.Frame();
        Assert.Equal(1, s.gunAnimator.GetFloat("speed"), 3);
        // With Vertical at 1 the expected HUD speed is 1 * 0.002 * 100 + 3 = 3.2.
        Assert.Equal(1 * 0.002f * 100 + 3, s.hudAnimator.GetFloat("speed"), 3);
        Assert.True(s.weapons.isRunig);
        float running = Spread(s);

        CrossPlatformInputManager.SetAxis("Vertical", 0.39f);
        Engine.Frame();
        // 0.39 falls just below the 0.4 that the test name gives for running from ahead.
        Assert.False(s.weapons.isRunig);
        CrossPlatformInputManager.SetAxis("Vertical", -1);
        Engine.Frame();
        Assert.Equal(2, s.hudAnimator.GetFloat("speed"));
        Assert.True(Spread(s) < 0.002f && running > 0.01f);
    }

    // How far from straight ahead three pistol shots go.
    static float Spread(Scene s)
    {
        float most = 0;
        for (int i = 0; i < 3; i++)
        {
            s.weapons.OnShotUpClick();
            // Reads the AmmoFly endPoint from the first child of the bullets pool's last child,
            // which is taken as the shot just fired.
            var end = s.bullets.transform.GetChild(s.bullets.transform.childCount - 1).GetChild(0).GetComponent<AmmoFly>().endPoint;
            most = MathF.Max(most, Vector3.Distance((end - s.camera.transform.position).normalized, Vector3.forward));
            Engine.Run(0.4f);
        }
        return most;
    }

    [Fact]
    public void TouchTurnsTheCameraAsTouchLookComputesWithItsInvertFlags()
    {
        var s = Play.Ready(0);
        var look = s.camera.GetComponent<TouchLook>();
        Touch(10, 20);
        // A touch of (10, 20) pitches the camera -2 and yaws it -1 degrees, shown wrapped as (358,
        // 359): 0.1 degree per unit. With both invert flags set, the same touch adds (2, 1) and
        // returns the camera to zero.
        Assert.Equal(new Vector3(358, 359, 0), Round(s.camera.transform.localEulerAngles));
        look.invertX = look.invertY = true;
        Touch(10, 20);
        Assert.Equal(Vector3.zero, Round(s.camera.transform.localEulerAngles));
    }

    static void Touch(float dx, float dy)
    {
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(dx, dy) } };
        Engine.Frame();
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// The % 360 maps an angle that rounds to 360, such as 359.7, to 0, so near-zero angles compare
    /// equal.
    /// </summary>
    static Vector3 Round(Vector3 v) => new Vector3(MathF.Round(v.x) % 360, MathF.Round(v.y) % 360, MathF.Round(v.z) % 360);

    [Fact]
    public void ItemsSpinWhileInViewAndStopWhenTheCameraTurnsAway()
    {
        var s = Play.Ready(0);
        var spin = s.medkit.GetComponent<Rotation>();
        Engine.Frame();
        Assert.Equal(4, s.medkit.transform.eulerAngles.y, 2);
        // At the 0.1 degree per unit shown by the touch test, 1800 turns the camera about 180
        // degrees away.
        Touch(1800, 0);
        Assert.False(spin.enabled);
        float y = s.medkit.transform.eulerAngles.y;
        Engine.Run(1);
        Assert.Equal(y, s.medkit.transform.eulerAngles.y);
    }
}
