/*
 * Each test drives the bike game through the scripted Harness and then checks the bicycle, the
 * trick scoring, the lives count and the text the harness has recorded. Ride first opens a timed
 * ride on the park map: every option is set ahead of "load 5", then come a short wait, a tap on
 * Continue and 3.2 seconds of waiting before any step of the test itself. A test then passes
 * further text commands to Do, such as press, release, drag, tilt and wait, and reads state
 * through Harness.GM, Harness.Find and the recorded text. The theory covers each control scheme,
 * and the facts cover tricks, flips, grinds, tilt, hints and the static trick-string helpers.
 */
using UnityEngine;
using Xunit;

public class BikeTests
{
    /// <summary>
    /// Defaults to easy difficulty with button controls. The enum values go into the command text
    /// through their names, so a NORMAL ride sends "set GameDifficulty NORMAL".
    /// </summary>
    static Harness Ride(GAME_DIFFICULTY difficulty = GAME_DIFFICULTY.EASY, PLAYER_CONTROLS_TYPE type = PLAYER_CONTROLS_TYPE.BUTTONS)
    {
        return new Harness().Do("set GameMode TIMED", "set SelectedMap PARK", "set GameDifficulty " + difficulty,
            "set PlayerControlsType " + type, "set ShowExtraHelp false", "set dbgGameLength 60", "load 5", "wait 0.1",
            "tap Continue", "wait 3.2");
    }

    /// <summary>
    /// Read from Harness.GM on every access, so it only gives the player's bike once Ride has
    /// loaded the level.
    /// </summary>
    static Bicycle Bike { get { return Harness.GM.playerBMX; } }

    /// <summary>
    /// Each row gives the controls panel the harness must report for that pairing, and the command
    /// that should start pedalling under that scheme.
    /// </summary>
    [Theory]
    [InlineData(GAME_DIFFICULTY.EASY, PLAYER_CONTROLS_TYPE.BUTTONS, "Controls Simplified", "press Jump")]
    [InlineData(GAME_DIFFICULTY.NORMAL, PLAYER_CONTROLS_TYPE.BUTTONS, "Controls Standard", "press Pedal")]
    [InlineData(GAME_DIFFICULTY.EASY, PLAYER_CONTROLS_TYPE.SLIDING, "Controls Simplified Sliding", "drag Slide Pad 60 0")]
    [InlineData(GAME_DIFFICULTY.NORMAL, PLAYER_CONTROLS_TYPE.SLIDING, "Controls Standard Sliding", "drag Slide Pad 60 0")]
    [InlineData(GAME_DIFFICULTY.NORMAL, PLAYER_CONTROLS_TYPE.STICK, "Controls Standard Stick", "press Pedal")]
    public void EachSchemeShowsItsControlsAndPedalsTheBike(GAME_DIFFICULTY difficulty, PLAYER_CONTROLS_TYPE type, string panel, string pedal)
    {
        Harness h = Ride(difficulty, type);
        Assert.Contains("panel in: " + panel, h.Text);
        h.Do(pedal, "wait 1");
        // One second of that input must bring the bike past a speed of 5.
        Assert.True(Bike.GetSpeed() > 5f);
        Assert.Equal("PEDAL", Bike.bikeAnim.curAnim.name);
        // Input compression is expected only on easy without the stick, so it is true for the
        // first and third rows and false for the other three, such as NORMAL with STICK.
        Assert.Equal(difficulty == GAME_DIFFICULTY.EASY && type != PLAYER_CONTROLS_TYPE.STICK, Bike.GetInputCompress());
    }

    [Fact]
    public void StickDragLeansTheBikeInsteadOfTheAccelerometer()
    {
        // The tilt of 0.5 is sent before pedalling, yet the first assert expects a tilt of 0:
        // under the stick scheme the accelerometer must not steer the bike.
        Harness h = Ride(GAME_DIFFICULTY.NORMAL, PLAYER_CONTROLS_TYPE.STICK).Do("tilt 0.5 0 0", "press Pedal", "wait 1");
        Assert.Equal(0f, Bike.GetTilt());
        // A drag of 48 to the left on the stick must give full back tilt, -1, which is also
        // expected to put the bike into a manual (IsMono).
        h.Do("drag Stick -48 0", "wait 0.2");
        Assert.Equal(-1f, Bike.GetTilt());
        Assert.True(Bike.IsMono());
    }

    [Fact]
    public void JumpATrickAndLandItToBankTheCombo()
    {
        // Jumping first makes sure the swipe lands while the bike is airborne, so it starts an air
        // trick rather than a ground one.
        Harness h = Ride().RideAndJump(2f).Do("drag Trick 5 40", "wait 0.3");
        Assert.True(Bike.IsAirBorne());
        Assert.Equal("NOHANDER_START", Bike.bikeAnim.curAnim.name);
        // While the no-hander plays, the wheel renderer is expected to be hidden.
        Assert.False(Bike.bikeAnim.GetWheelRendererVisibility());
        h.Do("release Trick", "wait 1.2");
        Assert.Contains("anim Player BMX Sprite: NOHANDER_END", h.Text);
        Assert.Contains("anim Player BMX Sprite: LAND", h.Text);
        h.Do("wait 0.5");
        // Only the log after the last LAND entry is searched, so this proves that the idle
        // animation follows that landing and not some earlier one.
        Assert.Contains("anim Player BMX Sprite: IDLE", h.Text.Substring(h.Text.LastIndexOf("anim Player BMX Sprite: LAND")));
        Assert.StartsWith("No Hander + Big Air ", h.Last("Last Combo"));
        // The combo score line carries a leading '+', which is stripped before it is compared with
        // the trick total.
        Assert.Equal(Harness.GM.bikeTrick.GetTotalScore().ToString(), h.Last("Last Combo Score").TrimStart('+'));
        Assert.Equal(3, Harness.GM.GetNumLives());
    }

    [Fact]
    public void EachTrickPhaseAddsOneAndLandingMidTrickCrashesAndLosesTheCombo()
    {
        // Holding the swipe for 1.05 seconds is expected to run two tailwhip phases, and each
        // phase adds one to the count shown.
        Harness h = Ride().RideAndJump(2f).Do("drag Trick 40 -40", "wait 1.05");
        Assert.Equal("Tailwhip x2", h.Last("Trick"));
        h.Do("wait 0.3");
        // Touching down 0.3 seconds later, still inside the trick, costs a life, leaving 2 where a
        // clean landing keeps 3, and drops the combo's score to 0.
        Assert.Equal(2, Harness.GM.GetNumLives());
        Assert.Equal("Lost: Tailwhip x2", h.Last("Last Combo"));
        Assert.Equal(0, Harness.GM.bikeTrick.GetTotalScore());
    }

    [Fact]
    public void TrickSwipesPickTheirDirectionFromTheRatioBandsPastTheThreshold()
    {
        // Trick is pressed once and never released, so each Swipe below is a further drag of the
        // same touch, made on the ground.
        Harness h = Ride().Do("press Trick");
        PlayerInputBase1 input = Harness.Find<PlayerInputSimplified>();
        // Sends one drag and checks the direction the simplified input recorded for it.
        void Swipe(float dx, float dy, PLAYER_CONTROLS_SLIDE_DIRECTION expected)
        {
            h.Do("drag Trick " + dx + " " + dy);
            Assert.Equal(expected, input.trickIsPressedDir);
        }
        // The pairs bracket the band edges. A sideways-to-vertical ratio of 14/40 = 0.35 still
        // reads as UP while 17/40 = 0.425 reads as UP_LEFT, and 99/40 = 2.475 is still diagonal
        // while 101/40 = 2.525 is RIGHT. The first swipe, (20, 30), is expected to give no
        // direction at all.
        Swipe(20f, 30f, PLAYER_CONTROLS_SLIDE_DIRECTION.NONE);
        Swipe(-14f, 40f, PLAYER_CONTROLS_SLIDE_DIRECTION.UP);
        Swipe(-17f, 40f, PLAYER_CONTROLS_SLIDE_DIRECTION.UP_LEFT);
        Swipe(99f, -40f, PLAYER_CONTROLS_SLIDE_DIRECTION.DOWN_RIGHT);
        Swipe(101f, -40f, PLAYER_CONTROLS_SLIDE_DIRECTION.RIGHT);
        Swipe(-40f, 0f, PLAYER_CONTROLS_SLIDE_DIRECTION.LEFT);
    }

    [Fact]
    public void ALockedSwipeFallsBackToARandomTrickAndNoUnlockedTrickDisablesTheButton()
    {
        // BARSPIN is locked in mid-air just before a swipe to the right. The direction stays NONE,
        // yet a trick animation still plays, and it must not be a barspin.
        Harness h = Ride().RideAndJump(2f).Do("set TrickUnlocked BARSPIN false", "drag Trick 40 0", "wait 0.3");
        PlayerInputBase1 input = Harness.Find<PlayerInputSimplified>();
        Assert.Equal(PLAYER_CONTROLS_SLIDE_DIRECTION.NONE, input.trickIsPressedDir);
        Assert.True(Bike.bikeAnim.IsTrickAnim());
        Assert.DoesNotContain("BARSPIN", Bike.bikeAnim.curAnim.name);

        h.Do("release Trick");
        // These go straight to GlobalGameOptions rather than through a "set" command. Together
        // with BARSPIN they leave the eight tricks named here locked.
        foreach (BIKE_TRICK t in new[] { BIKE_TRICK.NOHANDER, BIKE_TRICK.SUPERMANSEATGRAB, BIKE_TRICK.THREESIXTY, BIKE_TRICK.TABLETOP,
                                         BIKE_TRICK.DECADE, BIKE_TRICK.TAILWHIP, BIKE_TRICK.CANCAN })
            GlobalGameOptions.SetTrickUnlocked(t, false);
        h.Do("wait 0.1");
        // After one more tenth of a second the trick button must be drawn black and report the
        // disabled state.
        Assert.Equal(Color.black, input.trickButton.color);
        Assert.Equal(UIButton.CONTROL_STATE.DISABLED, input.trickButton.controlState);
    }

    [Fact]
    public void AReleaseWithNoPressSendsNothing()
    {
        Harness h = Ride(GAME_DIFFICULTY.NORMAL);
        // The brake is set directly, with no press behind it, so a lone release must leave it on.
        Bike.SetInputBrake(true);
        h.Do("release Brake");
        Assert.True(Bike.GetInputBrake());
        h.Do("press Brake", "release Brake");
        Assert.False(Bike.GetInputBrake());
    }

    [Fact]
    public void TheSlidePadIsMirroredWhenTheBikeIsFlipped()
    {
        Harness h = Ride(GAME_DIFFICULTY.NORMAL, PLAYER_CONTROLS_TYPE.SLIDING).Do("press Slide Pad");
        // The last argument true is expected to mirror the slide pad, as the drags below check.
        Bike.Transport(new Vector3(5f, 0f, 0f), Quaternion.identity, true);
        // Unflipped, the theory pedals with a drag of +60. Once flipped, the mirrored drag of -60
        // must pedal instead.
        h.Do("drag Slide Pad -60 0");
        Assert.True(Bike.GetInputPedal());
        // Once flipped, +60 must ask for a flip rather than pedal, and the smaller +20 must brake.
        h.Do("drag Slide Pad 60 0");
        Assert.False(Bike.GetInputPedal());
        Assert.True(Bike.GetInputFlip());
        h.Do("drag Slide Pad 20 0");
        Assert.True(Bike.GetInputBrake());
    }

    [Fact]
    public void FlipTurnsTheBikeRoundWhenItsAnimEnds()
    {
        // Jump is held for a second before the flip is tapped. After 0.1 seconds only the start of
        // the flip animation is playing and the bike is not yet turned.
        Harness h = Ride().Do("press Jump", "wait 1", "release Jump", "press Flip", "release Flip", "wait 0.1");
        Assert.Equal("FLIP180_START", Bike.bikeAnim.curAnim.name);
        Assert.False(Bike.IsFlipped());
        h.Do("wait 0.6");
        Assert.True(Bike.IsFlipped());
        // Compared to three decimal places, because the angle is read back from the quaternion
        // through eulerAngles.
        Assert.Equal(180f, Bike.subGO.localEulerAngles.y, 3);
        Assert.True(Bike.rigidbody.velocity.x < 0f);
    }

    [Fact]
    public void GrindOnTheMapsRailAndJumpOff()
    {
        Harness h = Ride();
        // The bike keeps its current rotation and is not flipped while it is moved to x = 16,
        // where a downward drag on Grind is expected to start a grind.
        Bike.Transport(new Vector3(16f, 0f, 0f), Bike.transform.rotation, false);
        h.Do("press Grind", "drag Grind 0 -40", "wait 0.9");
        Assert.True(Bike.InGrindMode());
        Assert.Equal("GRIND_MIDDLE", Bike.bikeAnim.curAnim.name);
        Assert.True(Harness.Find<SpecialFX>().grindFX);
        h.Do("release Grind", "wait 1.5");
        Assert.False(Bike.InGrindMode());
        Assert.StartsWith("50-50 Grind", h.Last("Last Combo"));
    }

    [Fact]
    public void TiltRidesAManualOnTheGroundAndFlipsTheBikeInTheAir()
    {
        // With the INVERSE_Y axis, a y tilt of 0.1 must read as -0.2, so the sign is inverted and
        // the value doubled.
        Harness h = Ride(GAME_DIFFICULTY.NORMAL).Do("set AccelerometerAxis INVERSE_Y", "tilt 0 0.1 0", "wait 0.1");
        Assert.Equal(-0.2f, Bike.GetTilt(), 4);
        // Switching the axis back to X makes the x tilt of -0.4 lean the bike back into a manual
        // while it pedals.
        h.Do("set AccelerometerAxis X", "press Pedal", "wait 1", "tilt -0.4 0 0", "wait 1");
        Assert.True(Bike.IsMono());
        Assert.Equal("LEANBACK", Bike.bikeAnim.curAnim.name);
        h.Do("tilt 0 0 0", "wait 0.1");
        // Levelling the tilt ends the manual. Its combo text must start with "Manual 1.", the
        // seconds written with one decimal, as in "Manual 2.0s" below.
        Assert.StartsWith("Manual 1.", h.Last("Last Combo"));

        // The same back tilt of -0.5, applied in the air after a jump, must give a backflip
        // instead, and landing it keeps all 3 lives.
        h.Do("wait 1", "press Jump", "wait 0.1", "release Jump", "tilt -0.5 0 0", "wait 1", "tilt 0 0 0", "wait 0.5");
        Assert.StartsWith("Backflip", h.Last("Last Combo"));
        Assert.Equal(3, Harness.GM.GetNumLives());
    }

    [Fact]
    public void AHintFlashesTheTrickArrowForFiveSeconds()
    {
        Harness h = Ride();
        PlayerInputBase1 input = Harness.Find<PlayerInputSimplified>();
        // A tailwhip hint must turn the pressed-arrow sprite to 225 degrees about z.
        input.HintTrickButtonPress(BIKE_TRICK.TAILWHIP);
        Assert.Equal(225f, input.trickPressedSprite.transform.localEulerAngles.z, 3);
        int shown = 0;
        // Samples the sprite's own active flag every 0.1 seconds over 3 seconds.
        for (int i = 0; i < 30; i++) { h.Do("wait 0.1"); if (input.trickPressedSprite.gameObject.active) shown++; }
        // A count between 5 and 25 of the 30 samples shows the arrow blinking, neither hidden nor
        // steady.
        Assert.InRange(shown, 5, 25);
        // After 5.5 seconds in all, past the five-second hint, the arrow must be hidden.
        h.Do("wait 2.5");
        Assert.False(input.trickPressedSprite.gameObject.active);
    }

    [Fact]
    public void TrickStringsInBothStylesAndTrickFamilyTypes()
    {
        // LONG puts the count after the name ("x3"). CHALLENGE_DIALOGUE puts it before the name
        // ("3x "), leaves it out for a count of 1, and writes grind times as "1.5 sec". Manuals
        // use seconds with one decimal ("2.0s").
        Assert.Equal("Tailwhip x3", BikeTrick.GetTrickString(BIKE_TRICK.TAILWHIP, 3f, BIKE_TRICK_STRING_STYLE.LONG));
        Assert.Equal("3x Tailwhip", BikeTrick.GetTrickString(BIKE_TRICK.TAILWHIP, 3f, BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE));
        Assert.Equal("Tailwhip", BikeTrick.GetTrickString(BIKE_TRICK.TAILWHIP, 1f, BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE));
        Assert.Equal("1.5 sec Smith Grind", BikeTrick.GetTrickString(BIKE_TRICK.SMITHGRIND, 1.5f, BIKE_TRICK_STRING_STYLE.CHALLENGE_DIALOGUE));
        Assert.Equal("Manual 2.0s", BikeTrick.GetTrickString(BIKE_TRICK.MANUAL, 2f, BIKE_TRICK_STRING_STYLE.LONG));
        // Families map to types: a grind transfer counts as a grind trick, an endo as a ground
        // trick and a backflip as an air trick.
        Assert.Equal(BIKE_TRICK_TYPE.GRINDTRICK, BikeTrick.GetTrickFamilyType(BIKE_TRICK_FAMILY.GRINDTRANSFER));
        Assert.Equal(BIKE_TRICK_TYPE.GROUNDTRICK, BikeTrick.GetTrickFamilyType(BIKE_TRICK_FAMILY.ENDO));
        Assert.Equal(BIKE_TRICK_TYPE.AIRTRICK, BikeTrick.GetTrickFamilyType(BIKE_TRICK_FAMILY.BACKFLIP));
    }
}
