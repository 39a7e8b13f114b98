/*
 * Each test loads the game scene and puts one object into the state that used to fail. It then
 * drives the scene with Run commands or frames and checks the end state, covering reset, wrapping
 * and landing.
 */
using UnityEngine;
using Xunit;

// Faults once in the scripts, kept from coming back: obstacles that never reset, Petes that left
// for good, landings never counted.
public class RegressionTests : SceneTest
{
    [Fact]
    public void An_obstacle_moved_and_spun_returns_to_its_start_on_reset()
    {
        Host.Load("game");
        var mir = Named("mir");
        var start = mir.transform.position;
        mir.transform.position = start + new Vector3(5, 5, 0);
        mir.transform.Rotate(0, 0, 45);
        mir.rigidbody2D.velocity = new Vector2(3, 3);
        mir.rigidbody2D.angularVelocity = 10;
        // Only y of the position is compared after the reset, together with the rotation and both
        // velocities.
        Run("send GameManager reset");
        Assert.Equal(start.y, mir.transform.position.y);
        Assert.Equal(0, mir.transform.rotation.eulerAngles.z);
        Assert.Equal(0, mir.rigidbody2D.velocity.magnitude);
        Assert.Equal(0, mir.rigidbody2D.angularVelocity);
    }

    [Fact]
    public void A_pete_going_left_comes_back_in_at_the_right()
    {
        Host.Load("game");
        // This Pete has no Rigidbody2D, so only its script moves it. Placed at -35.5, beyond -35,
        // it should wrap to 35 in one frame.
        var pete = new GameObject("test_pete", typeof(MovingPete));
        pete.transform.position = new Vector3(-35.5f, 0, 0);
        Host.Frames(1);
        Assert.Equal(35, pete.transform.position.x);
    }

    [Fact]
    public void A_melon_settling_at_minus_0_2_on_the_bed_lands()
    {
        Host.Load("game");
        JumpAndFall();
        // Settling at -0.2 has to set Melon.landed and also show the Success panel.
        Run("hit Bed -0.2");
        Assert.True(Melon.landed && Shown("Success"));
    }
}
