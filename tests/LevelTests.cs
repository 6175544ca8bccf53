/*
 * Plays Level1 with the default keys and checks movement and the level's objects through
 * positions, velocities and logged sound and particle lines. The constructor starts the level and
 * lets 0.1 s pass before every test. GoToPortalB carries the player to x 31, where the spike and
 * exit tests begin.
 */
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    private static Rigidbody2D Body => Player.GetComponent<Rigidbody2D>();

    private static Vector2 Velocity => Body.linearVelocity;

    public LevelTests()
    {
        StartLevel();
        Do("wait 0.1");
    }

    [Fact]
    public void RunningAcceleratesJumpingRisesAndAnEarlyReleaseCutsTheJump()
    {
        Do("hold d", "wait 0.1");
        // After 0.1 s the player is still accelerating; by 0.5 s it holds a speed of 5.
        Assert.InRange(Velocity.x, 1f, 4f);

        Do("wait 0.4");
        Assert.Equal(5f, Velocity.x, 3);
        Assert.Contains("particles StepParticles(Clone)", Output.ToString());
        Assert.Contains("sound Step", Output.ToString());

        // The 0.3 s wait lets the run settle before the held jump, whose peak must land between 5
        // and 6.
        Do("release d", "wait 0.3", "hold space");
        Assert.InRange(Highest(), 5f, 6f);
        Assert.Contains("particles JumpParticles(Clone)", Output.ToString());
        Assert.Contains("sound Jump", Output.ToString());
        Assert.Contains("sound Land", Output.ToString());

        // A jump released after 0.1 s must peak lower, between 1.5 and 3.5.
        Do("release space", "wait 1", "hold space", "wait 0.1", "release space");
        Assert.InRange(Highest(), 1.5f, 3.5f);

        // Pressing space again in the air after a released jump still leaves the player falling
        // 0.3 s later.
        Do("hold space", "wait 0.5", "release space", "wait 0.1", "press space", "wait 0.3");
        Assert.True(Velocity.y < 0);
    }

    [Fact]
    public void LaddersAreClimbedLeftSidewaysAndJumpedOff()
    {
        Do("hold a");
        // A gravity scale of 0 marks the player as on the ladder. With w released, the player
        // stays between heights 1.5 and 2.5, and moving off sideways restores gravity.
        Assert.True(Until(() => Body.gravityScale == 0));
        Do("hold w", "wait 0.5", "release w", "wait 0.3");
        Assert.InRange(Player.position.y, 1.5f, 2.5f);
        Assert.Contains("sound LadderStep", Output.ToString());

        Do("release a", "hold d", "wait 0.1");
        Assert.True(Velocity.x > 0);
        Assert.Equal(1, Body.gravityScale);

        Do("release d", "hold a");
        Assert.True(Until(() => Body.gravityScale == 0));
        // Jumping off with a still held gives velocity that is both rightward and upward.
        Do("press space");
        Assert.Equal(1, Body.gravityScale);
        Assert.True(Velocity.x > 0 && Velocity.y > 0);
    }

    [Fact]
    public void TheMovingPlatformGoesBackAndForthCarryingThePlayer()
    {
        Transform platform = Find("Platform").transform;
        // Waiting for one end and then the other puts the platform at its x 12 end before the
        // player runs onto it.
        Assert.True(Until(() => platform.position.x > 14.99f));
        Assert.True(Until(() => platform.position.x < 12.01f));

        Do("hold d");
        Assert.True(Until(() => Mathf.Abs(Player.position.x - platform.position.x) < 0.3f));
        Do("release d", "wait 0.3");
        float offset = Player.position.x - platform.position.x, start = platform.position.x;
        // Stops when the platform has moved 1 unit or the player has drifted 0.05 from it, with a
        // 2 s limit. The offset must then still match to two decimals.
        Assert.True(Until(() => Mathf.Abs(platform.position.x - start) > 1 || Mathf.Abs(Player.position.x - platform.position.x - offset) > 0.05f, 2));
        Assert.Equal(offset, Player.position.x - platform.position.x, 2);
    }

    [Fact]
    public void TheJumpPadThrowsThePlayerUp()
    {
        Do("hold d");
        Assert.True(Until(() => Velocity.y > 10));
        Assert.InRange(Player.position.x, 17, 19);
        Assert.Contains("sound JumpPad", Output.ToString());
    }

    [Fact]
    public void TheLeverMovesItsDoorAndBack()
    {
        Do("hold d");
        Until(() => Player.position.x > 2.8f);
        // Standing past x 2.8, one press raises the door from y 10 to 13.5 within 1.2 s, and a
        // second press returns it.
        Do("release d", "wait 0.2", "press e", "wait 1.2");
        Assert.Equal(13.5f, Find("Door").transform.position.y, 3);

        Do("press e", "wait 1.2");
        Assert.Equal(10f, Find("Door").transform.position.y, 3);
    }

    [Fact]
    public void PortalsOfOneChannelTeleportAndAnUnactiveOneDoesNothing()
    {
        Do("hold d");
        Until(() => Player.position.x > 7.3f);
        // The portal past x 7.3 is inactive, so e leaves the player between x 7 and 8. The portal
        // before x 5.7 sends the player to x 31 at once.
        Do("release d", "wait 0.2", "press e");
        Assert.InRange(Player.position.x, 7, 8);

        Do("hold a");
        Until(() => Player.position.x < 5.7f);
        Do("release a", "press e");
        Assert.Equal(31, Player.position.x, 0.2f);
        Assert.Contains("sound Teleport", Output.ToString());
        Assert.Contains("particles TeleportParticles(Clone)", Output.ToString());
        Do("wait 0.3");
        Assert.Equal(31, Find("TeleportTrail(Clone)").transform.position.x, 3);
    }

    [Fact]
    public void SpikesKillThePlayerAndTheLevelRestartsAtKeyChoosing()
    {
        GoToPortalB();
        Do("hold a");
        // Running left from x 31 meets the spikes. The death spawns head and body objects, the
        // camera follows the head with noise above 0, and within 2 s the level is back at key
        // choosing with no player.
        Assert.True(Until(() => Find("Head(Clone)") != null, 2));
        CinemachineCamera camera = Get<CinemachineCamera>("Camera");
        Do("wait 0.1");
        Assert.Equal("Head(Clone)", camera.Target.TrackingTarget.name);
        Assert.True(Get<CinemachineBasicMultiChannelPerlin>("Camera").AmplitudeGain > 0);
        Assert.NotNull(Find("Body(Clone)"));
        Assert.Contains("sound Death", Output.ToString());

        Assert.True(Until(() => Find("StartPanel").activeSelf, 2));
        Assert.Null(Player);
    }

    [Fact]
    public void ThePendulumSwingsAndTheFallingObjectDropsOntoItsTarget()
    {
        Transform pendulum = Find("Pendulum").transform;
        // DeltaAngle maps the z rotation into -180..180, so 335 degrees reads as -25. The check
        // always returns false, so all 7 s (420 frames) run, and each frame must change the angle
        // by less than 3 degrees.
        float angle = Mathf.DeltaAngle(0, pendulum.eulerAngles.z), lowest = 0, highest = 0;
        Until(() =>
        {
            float next = Mathf.DeltaAngle(0, pendulum.eulerAngles.z);
            Assert.InRange(next - angle, -3, 3);
            (angle, lowest, highest) = (next, System.MathF.Min(lowest, next), System.MathF.Max(highest, next));
            return false;
        }, 7);
        Assert.Equal(-25, lowest, 0.5f);
        Assert.Equal(25, highest, 0.5f);

        Do("hold d", "wait 0.5");
        // After 0.5 s of running the rock still hangs at y 8. Once the trigger object is gone, the
        // rock lies at y 4.
        Assert.Equal(8, Find("Rock").transform.position.y);
        Assert.True(Until(() => Find("FallingTrigger") == null));
        Assert.Equal(4, Find("Rock").transform.position.y);
    }

    [Fact]
    public void TheCameraTargetLeadsThePlayerWhereItFacesAndMoves()
    {
        Transform target = Find("CameraTarget").transform;
        Do("wait 0.5");
        // When the player stands facing right, the target leads by 1.3; when the player runs, it
        // leads by 2.5 in the direction of travel.
        Assert.Equal(1.3f, target.position.x - Player.position.x, 2);

        Do("hold d", "wait 1");
        Assert.Equal(2.5f, target.position.x - Player.position.x, 0.15f);

        Do("release d", "hold a", "wait 1");
        Assert.Equal(-2.5f, target.position.x - Player.position.x, 0.15f);
    }

    [Fact]
    public void TheExitCompletesTheLevelAndLoadsTheNextOneThenTheGameCompleteScreen()
    {
        GoToPortalB();
        Do("hold d");
        Assert.True(Until(() => SceneName == "Level2", 3));
        // Clearing Level1 records it and makes Level2 current. Clearing Level2 the same way ends
        // on the game complete screen.
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedLevel_1"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Contains("particles LevelCompleteParticles(Clone)", Output.ToString());

        Do("release d");
        StartLevel();
        Do("wait 0.1");
        GoToPortalB();
        Do("hold d");
        Assert.True(Until(() => SceneName == "GameCompleteScreen", 3));
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedLevel_2"));

        Do("click Menu");
        Assert.Equal("Menu", SceneName);
    }

    private static float Highest()
    {
        float top = 0;

        // 72 frames is 1.2 s at the rate Until assumes. The largest y over those frames is the
        // peak, and any peak below 0 reads as 0.
        for (int frame = 0; frame < 72; frame++)
        {
            Engine.Frame();
            top = System.MathF.Max(top, Player.position.y);
        }

        return top;
    }

    private static void GoToPortalB()
    {
        // Stopping just past x 5.3 puts the player at the portal that sends it to x 31.
        Do("hold d");
        Until(() => Player.position.x > 5.3f);
        Do("release d", "press e");
        Assert.Equal(31, Player.position.x, 0.2f);
    }
}
