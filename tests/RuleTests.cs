/*
 * Checks the rules that play rests on: how stored arrays are padded, how the timer counts and
 * turns time into stars, how a won level keeps its best results, when the protection offer runs
 * out, and how each vehicle type sets its camera and flies. Each test starts with Game.Start and
 * moves time only through Game.Frames at 0.02 s a frame. Level 1's target time is 25 s.
 */
using UnityEngine;
using Xunit;
using static Game;

// the rules that play rests on
public class RuleTests
{
    [Fact]
    public void StoredArraysShorterThanAskedArePaddedWithTheDefault()
    {
        Start();
        PlayerPrefsX.SetIntArray("ints", new[] { 4, 5 });
        PlayerPrefsX.SetFloatArray("floats", new[] { 1.5f });
        PlayerPrefsX.SetBoolArray("bools", new[] { true });
        // [4, 5] asked for at size 4 with default 7 gives 4, 5, 7, 7.
        Assert.Equal(new[] { 4, 5, 7, 7 }, PlayerPrefsX.GetIntArray("ints", 7, 4));
        Assert.Equal(new[] { 1.5f, 0f }, PlayerPrefsX.GetFloatArray("floats", 0f, 2));
        Assert.Equal(new[] { true, false, false }, PlayerPrefsX.GetBoolArray("bools", false, 3));
        // A missing key gives size copies of the default, and GetBool gives the default that was
        // passed.
        Assert.Equal(new[] { 9, 9 }, PlayerPrefsX.GetIntArray("missing", 9, 2));
        Assert.True(PlayerPrefsX.GetBool("missing", true));
    }

    [Fact]
    public void TimerCountsOnlyWhileAGameRunsAndGivesStarsByTargetTime()
    {
        Start();
        Play(1);
        float started = Gui.timer.guiTime;
        Frames(10);
        // 10 frames of 0.02 s add 0.2 s to the timer; while paused it adds nothing.
        Assert.Equal(started + 0.2f, Gui.timer.guiTime, 3);
        Gui.Pause();
        Frames(10);
        Assert.Equal(started + 0.2f, Gui.timer.guiTime, 3);

        Gui.timer.guiTime = 25;
        // 25 s gives 3 stars, 50 s gives 2 and 50.5 s only 1, so the test pins the two-star edge
        // at twice the 25 s target.
        Assert.Equal(3, Gui.timer.score);
        Gui.timer.guiTime = 50;
        Assert.Equal(2, Gui.timer.score);
        Gui.timer.guiTime = 50.5f;
        Assert.Equal(1, Gui.timer.score);
    }

    [Fact]
    public void SavingAWonLevelKeepsTheBestStarsScoreAndTime()
    {
        Start();
        Play(1);
        Gui.timer.guiTime = 10;
        // A 10 s win followed by a slower 60 s win must keep the best values: 3 stars, 2970 points
        // and 10 s.
        Manager.SaveWonLevel(Gui.timer);
        Gui.timer.guiTime = 60;
        Manager.SaveWonLevel(Gui.timer);
        Assert.Equal(3, Manager.levelStars[0][1]);
        Assert.Equal(2970, Manager.levelScores[0][1]);
        Assert.Equal(10f, Manager.levelTimes[0][1]);

        Gui.timer.guiTime = 5;
        Manager.SaveWonLevel(Gui.timer);
        // A 5 s win raises the score to 2985 and the saved time for level 1 to 5.
        Assert.Equal(2985, Manager.levelScores[0][1]);
        Assert.Equal(new[] { 0f, 5f }, PlayerPrefsX.GetFloatArray("LevelTimesCar0", 0f, 2)[0..2]);
    }

    [Fact]
    public void TheProtectionOfferClosesWhenItsClockRunsOutAndThenTheMissionFails()
    {
        Start();
        Play(1);
        Crash();
        // 490 frames (9.8 s) after the crash the offer is still open; after 15 more (10.1 s) it
        // has closed and the mission has failed.
        Frames(490);
        Assert.True(Gui.panelVideoAddProtection.activeSelf);
        Frames(15);
        Assert.False(Gui.panelVideoAddProtection.activeSelf);
        Assert.True(Gui.panelSummaryFailed.activeSelf);
    }

    [Theory]
    [InlineData(VehicleManager.VehicleTypes.boats)]
    [InlineData(VehicleManager.VehicleTypes.choppers)]
    [InlineData(VehicleManager.VehicleTypes.planes)]
    public void EachVehicleTypeSetsTheCameraFromItsOwnData(VehicleManager.VehicleTypes vehicleType)
    {
        Start(vehicleType);
        Play(1);
        CamSmoothFollow camera = VehicleManager.instance.playerCamera;
        // The expected distance comes from the camera component of that vehicle type.
        float distance = vehicleType == VehicleManager.VehicleTypes.boats ? Vehicle.GetComponent<BoatCamera>().distance
            : vehicleType == VehicleManager.VehicleTypes.choppers ? Vehicle.GetComponent<ChopperCamera>().distance
            : Vehicle.GetComponent<PlaneCamera>().distance;
        Assert.Equal(distance, camera.distance);
    }

    [Fact]
    public void APlaneFliesForwardAtItsLevelsThrottleUntilItsFuelIsGone()
    {
        Start(VehicleManager.VehicleTypes.planes);
        Play(1);
        Frames(1);
        // On the first frame the plane moves forward at 15 along z.
        Assert.Equal(15f, Vehicle.rigidbody.velocity.z, 3);

        Vehicle.rigidbody.velocity = Vector3.zero;
        // 6100 frames are 122 s, enough to burn the fuel; after that a plane set to rest stays at
        // rest, because no thrust is left.
        Frames(6100);
        Vehicle.rigidbody.velocity = Vector3.zero;
        Frames(1);
        Assert.Equal(Vector3.zero, Vehicle.rigidbody.velocity);
    }
}
