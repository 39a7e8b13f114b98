/*
 * Builds single obstacles in the loaded game scene, each one a mover script on a gravity-free
 * Rigidbody2D. Host then steps frames, and the tests check where the script left the transform,
 * the body or the child eyes. Spawn is the shared constructor, and Juan adds the two eye children
 * that its script turns. The wrapping theory works out its bounds from the scene's max_width.
 */
using System;
using UnityEngine;
using Xunit;

// The obstacles' own scripts, on objects built here, in the game scene (max_width 40).
public class ObstacleTests : SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts on a freshly loaded game
    /// scene.
    /// </summary>
    public ObstacleTests() { Host.Load("game"); }

    static GameObject Spawn(Type mover, float x, float y = -3)
    {
        // The Rigidbody2D and the mover are added in one constructor call, so both are on the
        // object before Engine.Wake runs.
        var go = new GameObject("test_" + mover.Name, typeof(Rigidbody2D), mover);
        // With no gravity the height stays put, so any change in position comes from the script
        // alone.
        go.rigidbody2D.gravityScale = 0;
        go.transform.position = new Vector3(x, y, 0);
        Engine.Wake();
        return go;
    }

    static GameObject Juan(float x)
    {
        // Juan starts at y -3.48 instead of the default -3.
        var juan = Spawn(typeof(MovingJuan), x, -3.48f);
        // The eyes must carry exactly these names, because the tests look them up with
        // transform.Find.
        new GameObject("JuanLimon_eye_l").transform.parent = juan.transform;
        new GameObject("JuanLimon_eye_r").transform.parent = juan.transform;
        return juan;
    }

    [Theory]
    [InlineData(typeof(MovingAsteroid), 35.5f, -35)]
    [InlineData(typeof(MovingAsteroid), -35.5f, 35)]
    [InlineData(typeof(MovingBird), 35.5f, -35)]
    [InlineData(typeof(MovingBird), -35.5f, 35)]
    [InlineData(typeof(MovingCloud), -35.5f, 35)]
    [InlineData(typeof(MovingJuan), 35.5f, -35)]
    [InlineData(typeof(MovingJuan), -35.5f, 35)]
    [InlineData(typeof(MovingPete), 35.5f, -35)]
    [InlineData(typeof(MovingSatellite), 35.5f, -35)]
    public void Movers_wrap_fifteen_past_half_the_width(Type mover, float x, float wrappedX)
    {
        // Half of max_width 40 is 20, and 20 plus 15 gives 35. So a mover placed at 35.5 is past
        // the edge and should stand at -35 after one frame, and -35.5 wraps to 35.
        var go = Spawn(mover, x);
        Host.Frames(1);
        Assert.Equal(wrappedX, go.transform.position.x);
    }

    [Fact]
    public void Clouds_drift_left_satellites_right_birds_and_petes_face_their_way()
    {
        var cloud = Spawn(typeof(MovingCloud), 0);
        var satellite = Spawn(typeof(MovingSatellite), 0);
        var bird = Spawn(typeof(MovingBird), 0);
        var pete = Spawn(typeof(MovingPete), 0);
        var asteroid = Spawn(typeof(MovingAsteroid), 0);
        Host.Frames(5);
        Assert.True(cloud.transform.position.x < 0);
        Assert.True(satellite.transform.position.x > 0);
        // A bird moves against its speed, a Pete with it; each is mirrored when its speed is negative.
        Assert.Equal(bird.transform.localScale.x > 0, bird.transform.position.x < 0);
        Assert.Equal(pete.transform.localScale.x > 0, pete.transform.position.x > 0);
        // An asteroid spins 20 degrees per unit it drifts, the other way round.
        float drift = asteroid.transform.position.x, spin = asteroid.transform.rotation.eulerAngles.z;
        // An angle above 180 is folded into the negative range, so 350 reads as -10. A drift of
        // 0.5 therefore expects -10, and the comparison holds to 2 decimals.
        Assert.Equal(-20 * drift, spin > 180 ? spin - 360 : spin, 2);
    }

    [Fact]
    public void Juan_bobs_to_its_height_line_rights_itself_and_eyes_a_near_melon()
    {
        var juan = Juan(3);
        Host.Frames(1);
        // The melon stands level to its left: both eyes turn to 180 degrees.
        Assert.Equal(180, juan.transform.Find("JuanLimon_eye_l").rotation.eulerAngles.z, 0);
        Assert.Equal(180, juan.transform.Find("JuanLimon_eye_r").rotation.eulerAngles.z, 0);
        // Quaternion is a struct, so the copy taken below must be assigned back before the tilt
        // takes effect.
        juan.transform.position = juan.transform.position + new Vector3(0, 2, 0);
        var rotation = juan.transform.rotation;
        rotation.eulerAngles = new Vector3(0, 0, 30);
        juan.transform.rotation = rotation;
        Host.Frames(1);
        // Lifted 2 units and tilted 30 degrees, Juan should head back down and turn back toward
        // upright within one frame.
        Assert.True(juan.rigidbody2D.velocity.y < 0);
        Assert.True(juan.rigidbody2D.angularVelocity < 0);
    }

    [Fact]
    public void Juan_ignores_a_melon_farther_than_ten_units()
    {
        // Placed at x 15, the melon counts as more than ten units away. After two frames the left
        // eye is still at its unturned 0.
        var juan = Juan(15);
        Host.Frames(2);
        Assert.Equal(0, juan.transform.Find("JuanLimon_eye_l").rotation.eulerAngles.z);
    }

    [Fact]
    public void Md5Sum_is_the_lowercase_hex_digest()
    {
        // The digest is compared as 32 lowercase hex characters.
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", GlobalManager.Md5Sum("hello"));
    }
}
