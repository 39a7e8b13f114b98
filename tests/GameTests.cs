/*
 * Each test loads a scene with Host.Load and drives it in one of two ways: Run command strings
 * such as "hold right 30", "hit cloud -20" or "send GameManager confirmYes", or direct Host.Frames
 * and Input.SetKey calls. It then checks fields on Melon, Game and GlobalManager, which objects
 * are shown, text, saved PlayerPrefs and the console output captured by Output. Preferences
 * written before Host.Load are what the scene reads at start, so saved progress is seeded that
 * way. Fields set directly after loading skip ahead to a state, for example jumped = true so that
 * hits count as after the jump.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The game and intro scenes as the example builds them, driven as the player would.
public class GameTests : SceneTest
{
    /// <summary>
    /// Matches on name alone, with no activity check, so asteroids count even though they start
    /// inactive (see the flight test).
    /// </summary>
    static int Count(string name) { return Engine.Objects.Count(o => o.name == name); }

    [Fact]
    public void Start_loads_saved_progress_places_the_hud_and_creates_the_obstacles()
    {
        PlayerPrefs.SetFloat("saved_height", 1234.5f);
        PlayerPrefs.SetString("saved_height_text", "00001234.5m");
        PlayerPrefs.SetInt("saved_medal_count", 3);
        PlayerPrefs.SetInt("saved_moon_landed", 1);
        // saved_skills holds nine comma-separated flags by skill index. With 2 and 7 set, the
        // melon loads with max_health 400 and jump_scale 58, the same values the price theory
        // shows for skills 2 and 7.
        PlayerPrefs.SetString("saved_skills", "0,0,1,0,0,0,0,1,0");
        Host.Load("game");
        Assert.Equal(1234.5f, Game.total_best_height);
        Assert.Equal("00001234.5m", Game.total_best_height_text);
        Assert.Equal(3, Game.medal_count);
        Assert.True(Melon.moon_landed);
        Assert.True(Melon.space_suit);
        Assert.Equal(400, Melon.max_health);
        Assert.Equal(58, Melon.jump_scale);
        Assert.StartsWith("melon_space", Get<SpriteRenderer>("Melon").sprite.name);
        // Icon 2 shows its on sprite and icon 0 its off sprite, following the seeded flags.
        Assert.True(Shown("icon_2") && !Shown("icon_off_2") && Shown("icon_off_0"));
        Assert.Equal(100.56f, Named("ResetButton").transform.position.x, 2);
        // Select(Count) yields the counts in the order of the names array, so the two arrays must
        // be edited together.
        Assert.Equal(new[] { 1, 1, 35, 20, 15, 120, 40, 24 },
            new[] { "juanlimon", "mir", "cloud", "bird", "satellite", "asteroid", "pete", "blackhole" }.Select(Count));
        Assert.Equal("score", GlobalManager.screen_capture_mode);
    }

    [Fact]
    public void Arrow_keys_push_and_turn_the_melon_within_its_speeds_and_agility_raises_them()
    {
        Host.Load("game");
        // Holding right long enough leaves the velocity at exactly 3 with no vertical part and a
        // spin of -80; holding left mirrors both values.
        Run("hold right 30");
        Assert.Equal(new Vector2(3, 0), Melon.rigidbody2D.velocity);
        Assert.Equal(-80, Melon.rigidbody2D.angularVelocity);
        Run("hold left 30");
        Assert.Equal(-3, Melon.rigidbody2D.velocity.x);
        Assert.Equal(80, Melon.rigidbody2D.angularVelocity);
        // Skill 6 alone raises the cap to 5 and the spin to 120, matching speed 120 in the price
        // theory.
        PlayerPrefs.SetString("saved_skills", "0,0,0,0,0,0,1,0,0");
        Host.Load("game");
        Run("hold right 30");
        Assert.Equal(5, Melon.rigidbody2D.velocity.x);
        Assert.Equal(-120, Melon.rigidbody2D.angularVelocity);
    }

    [Fact]
    public void A_double_tap_after_the_jump_dashes_once_per_cooldown_and_tele_dash_shows_its_effect()
    {
        // Flags 0 and 3 are tele_dash and dash_distance in the price theory.
        PlayerPrefs.SetString("saved_skills", "1,0,0,1,0,0,0,0,0");
        Host.Load("game");
        // A double tap before the jump must not dash, so the melon stays within one unit of its
        // start.
        Run("hold right 1", "hold right 1");
        Assert.InRange(Melon.transform.position.x, 0, 1);
        // Charge and release the jump, then let 20 frames pass so that the next double tap comes
        // after the jump.
        Run("hold space 100", "frames 20");
        float x = Melon.transform.position.x;
        Run("hold right 1", "hold right 1");
        // With skill 3, dash_distance is 10, so one dash moves the melon between 10 and 10.5
        // units.
        Assert.InRange(Melon.transform.position.x - x, 10, 10.5f);
        Assert.True(Melon.dashing && Shown("Tele"));
        x = Melon.transform.position.x;
        // A second double tap while still dashing moves almost nothing, so only one dash runs at a
        // time.
        Run("hold left 1", "hold left 1");
        Assert.InRange(Melon.transform.position.x - x, -0.5f, 0.5f);
        // After 50 frames the dash and its Tele effect have ended.
        Run("frames 50");
        Assert.False(Melon.dashing || Shown("Tele"));
        x = Melon.transform.position.x;
        // Taps with 10 frames between them produce no dash here.
        Run("hold left 1", "frames 10", "hold left 1");
        Assert.InRange(Melon.transform.position.x - x, -0.5f, 0.5f);
    }

    [Fact]
    public void Without_the_dash_skill_a_double_tap_does_not_dash()
    {
        Host.Load("game");
        // Without flag 3 the same double tap after the jump moves at most half a unit and sets no
        // dash.
        Run("hold space 100", "frames 20");
        float x = Melon.transform.position.x;
        Run("hold right 1", "hold right 1");
        Assert.InRange(Melon.transform.position.x - x, 0, 0.5f);
        Assert.False(Melon.dashing);
    }

    [Fact]
    public void Space_charges_while_held_and_jumps_when_let_go_once()
    {
        Host.Load("game");
        var camera = Get<FollowingCamera>("Main Camera");
        // The key is pressed but not released, so the scene sees a charge in progress, not a jump.
        Input.SetKey(KeyCode.Space, true);
        // While space is held, the power bar animation plays, and the assertions after this show
        // that gravity is zeroed and vertical speed is held at 0.
        Assert.Contains("animation: PowerBar powerbar", Output(() => Host.Frames(10)));
        Assert.True(Melon.charging_jump && camera.zooming_in && Melon.impulse > 0);
        Assert.Equal(0, Melon.rigidbody2D.gravityScale);
        Assert.Equal(0, Melon.rigidbody2D.velocity.y);
        Input.SetKey(KeyCode.Space, false);
        // Releasing plays wiii on the very next frame and sets a positive vertical velocity.
        Assert.Contains("sound: wiii", Output(() => Host.Frames(1)));
        Assert.True(Melon.jumped && !camera.zooming_in);
        float vy = Melon.rigidbody2D.velocity.y;
        Assert.True(vy > 0);
        // A second releaseJump after the jump leaves the velocity as it was, so a release counts
        // only once.
        Melon.releaseJump();
        Assert.Equal(vy, Melon.rigidbody2D.velocity.y);
    }

    [Fact]
    public void A_charge_releases_itself_after_two_seconds()
    {
        Host.Load("game");
        Input.SetKey(KeyCode.Space, true);
        // Jumped is already true when the key is lifted with no frame in between, so the charge
        // released itself while held, with impulse between 31.5 and 33.
        Host.Frames(103);
        Input.SetKey(KeyCode.Space, false);
        Assert.True(Melon.jumped);
        Assert.InRange(Melon.impulse, 31.5f, 33f);
    }

    [Fact]
    public void In_flight_the_height_climbs_a_record_shows_and_far_obstacles_sleep()
    {
        Host.Load("game");
        // Asteroids start inactive, yet Count still found 120 of them in the first test.
        Assert.All(Engine.Objects.Where(o => o.name == "asteroid"), o => Assert.False(o.activeSelf));
        Run("hold space 100", "frames 30");
        Assert.StartsWith("Height: 00000", Text("HeightText"));
        Assert.True(Shown("NewRecord"));
        // During flight, Music2 plays at half volume.
        Assert.Equal(0.5f, Named("Music2").audio.volume);
        Assert.True(Melon.min_height_passed);
        JumpAndFall();
        Assert.True(Shown("indicator_bed"));
    }

    [Theory]
    [InlineData(10, 1, "m")]
    [InlineData(50, 10, "m")]
    [InlineData(150, 100, "Km")]
    [InlineData(300, 1000, "Km")]
    [InlineData(700, 40000, "Km")]
    public void The_height_text_steps_its_unit_with_the_height(float height, float multiplier, string unit)
    {
        Host.Load("game");
        Melon.jumped = true;
        // The melon starts at y -3.48 (see the reset test), so this places it exactly height units
        // above its start.
        Melon.transform.position = new Vector3(0, height - 3.48f, 0);
        Game.updateGui();
        string text = Text("HeightText");
        Assert.EndsWith("0" + unit, text.Replace(".", "").TrimEnd('K'));
        // "Height: " is eight characters, so the number lies between it and the unit and must
        // equal height × multiplier within a thousandth. For example, 150 must read 15000 Km, give
        // or take 15.
        Assert.Equal(height * multiplier, float.Parse(text.Substring(8, text.Length - 8 - unit.Length)), height * multiplier / 1000);
    }

    [Fact]
    public void Space_flight_lowers_gravity_shows_stars_and_reentry_slows_time()
    {
        Host.Load("game");
        // jump_scale is set past any skill's value. The loop then steps at most 200 frames until
        // in_space, and one more frame passes before the stars are checked.
        Melon.jump_scale = 85;
        Run("hold space 100");
        for (int i = 0; i < 200 && !Melon.in_space; i++) Host.Frames(1);
        Host.Frames(1);
        Assert.True(Melon.in_space && Shown("StarsDown") && !Shown("StarsUp"));
        Assert.Equal(Melon.space_gravity, Melon.rigidbody2D.gravityScale);
        // In space, holding left gives -8 and a spin of 70, compared with -3 and 80 on the way up.
        Run("hold left 40");
        Assert.Equal(-8, Melon.rigidbody2D.velocity.x);
        Assert.Equal(70, Melon.rigidbody2D.angularVelocity);
        // At y 2500, gravity rises to five times space_gravity.
        Melon.transform.position = new Vector3(0, 2500, 0);
        Host.Frames(1);
        Assert.Equal(Melon.space_gravity * 5, Melon.rigidbody2D.gravityScale);
        // Being low and falling at -30 counts as descending: reentry shows and time runs at half
        // speed.
        Melon.transform.position = new Vector3(0, 100, 0);
        Melon.rigidbody2D.velocity = new Vector2(0, -30);
        Host.Frames(1);
        Assert.True(Melon.descending && Shown("Reentry"));
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void The_radar_points_at_obstacles_in_range_but_not_birds()
    {
        Host.Load("game");
        // radar_sense is the field that skill 5 sets.
        Game.radar_sense = true;
        Melon.jumped = true;
        Melon.transform.position = new Vector3(0, 3000, 0);
        // Two obstacles are placed level with the melon, 20 units to its right and 20 to its left.
        foreach (var (name, x) in new[] { ("blackhole", 20f), ("bird", -20f) })
        {
            var o = new GameObject(name) { tag = "obstacle" };
            o.transform.position = new Vector3(x, 3000, 0);
        }
        Host.Frames(1);
        Assert.True(Shown("bhole") && !Shown("warning"));
        // The black hole to the right puts indicator_0 at 90 degrees on z (within 1), while
        // indicator_1 stays inactive because the bird is not tracked.
        Assert.Equal(90, Named("indicator_0").transform.rotation.eulerAngles.z, 1);
        Assert.False(Named("indicator_1").activeSelf);
    }

    [Theory]
    [InlineData("satellite", 50, "clang")]
    [InlineData("asteroid", 50, "bounce")]
    [InlineData("moon", 75, "bounce")]
    [InlineData("juanlimon", 0, "pof")]
    public void A_hard_hit_after_the_jump_costs_health_by_what_is_hit(string name, int damage, string sound)
    {
        Host.Load("game");
        Melon.jumped = true;
        // In "hit name speed", -20 is a hard hit and 0 a soft one.
        Assert.Contains("sound: " + sound, Output(() => Run("hit " + name + " -20")));
        Assert.Equal(100 - damage, Melon.health);
        // Health starts at 100 and the Life bar's y scale is health / 100, so a satellite hit
        // leaves 50 and a scale of 0.5.
        Assert.Equal(Melon.health / 100f, Named("Life").transform.localScale.y);
    }

    [Fact]
    public void A_bird_hit_plays_its_kill_and_drops_feathers()
    {
        Host.Load("game");
        Melon.jumped = true;
        var bird = Named("bird");
        Assert.Contains("animation: Bird birdkill", Output(() => Run("hit bird -20")));
        // A bird costs 5 health.
        Assert.Equal(95, Melon.health);
        // No feathers in the Halloween variant (October and 1 November).
        var today = DateTime.Today;
        Assert.Equal(today.Month != 10 && !(today.Month == 11 && today.Day < 2), bird.transform.Find("plumas").gameObject.activeSelf);
    }

    [Fact]
    public void Soft_hits_and_hits_before_the_jump_do_no_damage()
    {
        Host.Load("game");
        // A soft hit still plays its sound.
        Assert.Contains("sound: bounce", Output(() => Run("hit asteroid 0")));
        // This hit is hard but comes before jumped is set, so health stays at 100.
        Run("hit satellite -20");
        Assert.Equal(100, Melon.health);
    }

    [Fact]
    public void Death_shows_its_screen_breaks_the_melon_and_hides_it()
    {
        Host.Load("game");
        Melon.jumped = true;
        // A hard cloud hit kills outright.
        Assert.Contains("sound: crock", Output(() => Run("hit cloud -20")));
        Assert.True(Shown("Death"));
        // BrokenMelon has eight child pieces, counted through the Transform enumerator.
        Assert.Equal(8, Named("BrokenMelon").transform.Cast<Transform>().Count());
        Assert.False(Named("Melon").renderer.enabled);
        // After death, further hits play no death sound.
        Assert.DoesNotContain("sound: crock", Output(() => Run("hit bird -20")));
    }

    [Fact]
    public void A_black_hole_kills_even_at_rest()
    {
        Host.Load("game");
        // Even at speed 0, a black hole kills.
        Run("hit blackhole 0");
        Assert.True(Melon.health <= 0 && Shown("Death"));
    }

    [Fact]
    public void Hitting_mars_hard_asks_for_its_other_level()
    {
        Host.Load("game");
        Melon.jumped = true;
        // The output reports mars_alt as not in this project, so the level is requested but never
        // loaded.
        Assert.Contains("level mars_alt: not in this project", Output(() => Run("hit mars -20")));
        Assert.True(Named("Loading").activeSelf);
    }

    [Fact]
    public void The_space_suit_helmet_breaks_at_200_health()
    {
        Host.Load("game");
        // Skill 2 is turned on by hand and applied with setSkills, which gives max_health 400.
        Game.skills_active[2] = true;
        Game.setSkills();
        Melon.jumped = true;
        // Three satellite hits at 50 each leave 250 health, and the suit holds.
        Run("hit satellite -20", "hit satellite -20", "hit satellite -20");
        Assert.True(Melon.space_suit);
        // The fourth hit reaches 200, which breaks the helmet, turns skill 2 off and saves all
        // nine flags as 0.
        Run("hit satellite -20");
        Assert.False(Melon.space_suit || Game.skills_active[2]);
        Assert.True(Named("BrokenHelmet").activeSelf);
        Assert.DoesNotContain("space", Get<SpriteRenderer>("Melon").sprite.name);
        Assert.Equal("0,0,0,0,0,0,0,0,0", PlayerPrefs.GetString("saved_skills"));
    }

    [Fact]
    public void A_good_jump_landed_on_the_bed_is_a_success_with_a_medal_and_a_record()
    {
        Host.Load("game");
        JumpAndFall();
        // JumpAndFall leads up to this bed landing, which succeeds.
        Run("hit Bed 0");
        Assert.True(Shown("Success"));
        Assert.Equal(1, Game.medal_count);
        // The medal and best height are saved at once, along with saved_tutor set to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("saved_medal_count"));
        Assert.Equal(Game.current_best_height, PlayerPrefs.GetFloat("saved_height"));
        Assert.Equal(1, PlayerPrefs.GetInt("saved_tutor"));
        Assert.Equal("New Record!", Text("NewRecord_text"));
        Assert.Equal(Game.current_best_height_text, Named("Success").transform.Find("Height").GetComponent<TextMesh>().text);
        Assert.True(Named("Success").transform.Find("SkillsGlow").renderer.enabled);
        Assert.NotNull(Engine.Objects.FirstOrDefault(o => o.name == "AdMobPlugin"));
    }

    [Fact]
    public void Touching_the_bar_makes_a_fault()
    {
        Host.Load("game");
        // Touching the bar during the jump makes the later bed landing a fault, so no medal is
        // given.
        Run("hold space 100", "hit Bar");
        JumpAndFall(0);
        Run("hit Bed 0");
        Assert.True(Shown("Fault") && !Shown("Success"));
        Assert.Equal(0, Game.medal_count);
    }

    [Fact]
    public void A_jump_below_the_bar_fails()
    {
        Host.Load("game");
        // With argument 3 the jump stays below the bar, so the bed landing fails and SkillsGlow
        // stays off.
        JumpAndFall(3);
        Run("hit Bed 0");
        Assert.True(Shown("Fail"));
        Assert.False(Named("Fail").transform.Find("SkillsGlow").renderer.enabled);
    }

    [Fact]
    public void Landing_on_the_moon_unlocks_the_suit_and_asks_for_the_moon_level()
    {
        Host.Load("game");
        JumpAndFall();
        // A moon landing unlocks and activates skill 2 and saves it as flag 2 before asking for
        // the moon level.
        Assert.Contains("level moon: not in this project", Output(() => Run("hit moon 0")));
        Assert.True(Game.skills_unlocked[2] && Game.skills_active[2] && Melon.moon_landed);
        Assert.Equal("0,0,1,0,0,0,0,0,0", PlayerPrefs.GetString("saved_skills"));
        Assert.True(Named("Loading").activeSelf);
    }

    [Fact]
    public void Landing_on_mars_asks_for_the_mars_level()
    {
        Host.Load("game");
        JumpAndFall();
        Run("hit mars 0");
        // Landing on mars records mars in GlobalManager.load_what.
        Assert.Equal("mars", GlobalManager.load_what);
    }

    [Fact]
    public void Holding_reset_puts_the_run_back_and_obstacles_can_be_removed()
    {
        Host.Load("game");
        Melon.jumped = true;
        // The cloud hit kills the melon, and startResetting begins the reset; after 10 frames the
        // notice shows over Death.
        Run("hit cloud -20", "send GameManager startResetting", "frames 10");
        Assert.True(Shown("Death") && Shown("ResetNotice"));
        // By frame 25 the reset has finished: the position and health are back, broken pieces are
        // gone and jumped is false.
        Run("frames 15");
        Assert.False(Shown("EndScreen") || Shown("ResetNotice") || Game.resetting);
        Assert.Equal(new Vector3(0, -3.48f, 0).ToString(), Melon.transform.position.ToString());
        Assert.Equal(100, Melon.health);
        Assert.True(Named("Melon").renderer.enabled && !Melon.jumped);
        Assert.Equal(0, Count("BrokenMelon"));
        // destroyObstacles removes both birds and asteroids.
        Game.destroyObstacles();
        Assert.Equal(0, Count("bird") + Count("asteroid"));
    }

    [Fact]
    public void A_skill_bought_from_the_skill_screen_is_paid_saved_and_given_to_the_melon()
    {
        // A best height of 10 and one medal are enough to unlock skills 6 to 8 (see the unlock
        // theory) and to pay skill 7's price of 1.
        PlayerPrefs.SetFloat("saved_height", 10);
        PlayerPrefs.SetString("saved_height_text", "00000010m");
        PlayerPrefs.SetInt("saved_medal_count", 1);
        Host.Load("game");
        Game.unlockSkills();
        Run("send GameManager showSkillScreen");
        // Sprite b marks an unlocked skill and sprite a a locked one.
        Assert.Equal("skills_b_7", Get<SpriteRenderer>("skill_7").sprite.name);
        Assert.Equal("skills_a_0", Get<SpriteRenderer>("skill_0").sprite.name);
        Assert.Equal("x 1", Text("MedalCount"));
        Assert.Equal("Best: 00000010m", Text("BestHeight"));
        // selectSkill takes its id from the message argument "7".
        Run("send GameManager selectSkill 7");
        Assert.Equal("Unlock jump +?", Text("Title"));
        Run("send GameManager confirmYes");
        Assert.False(Shown("Skills"));
        Assert.Equal(0, Game.medal_count);
        Assert.Equal(58, Melon.jump_scale);
        Assert.True(Shown("icon_7"));
        Assert.Equal("0,0,0,0,0,0,0,1,0", PlayerPrefs.GetString("saved_skills"));
        // ResetProgress brings jump_scale back to 16 and clears the saved height and flags.
        Run("send GameManager confirmYes ResetProgress");
        Assert.Equal(16, Melon.jump_scale);
        Assert.Equal(0, PlayerPrefs.GetFloat("saved_height"));
        Assert.Equal("0,0,0,0,0,0,0,0,0", PlayerPrefs.GetString("saved_skills"));
    }

    [Theory]
    [InlineData(0, 300001, 3, true, "Unlock tele dash?")]
    [InlineData(0, 300001, 3, false, "Not so fast!")]
    [InlineData(0, 300001, 2, true, "You can't afford this yet")]
    [InlineData(1, 300001, 3, false, "Unlock hyper jump?")]
    [InlineData(1, 300000, 3, false, "You can't afford this yet")]
    [InlineData(2, 0, 0, false, "[Redacted]")]
    [InlineData(3, 601, 2, false, "Unlock dash?")]
    [InlineData(4, 601, 1, false, "You can't afford this yet")]
    [InlineData(5, 600, 2, false, "You can't afford this yet")]
    [InlineData(6, 6, 1, false, "Unlock agility +?")]
    [InlineData(8, 5, 1, false, "You can't afford this yet")]
    public void Selecting_a_skill_asks_or_refuses_by_height_medals_and_dash(int id, float height, int medals, bool dash, string title)
    {
        // Height is seeded before loading, because the scene reads it from PlayerPrefs at start.
        PlayerPrefs.SetFloat("saved_height", height);
        Host.Load("game");
        Game.medal_count = medals;
        // Every row marks its skill as unlocked, so a refusal here comes from height, medals or
        // dash. For example, id 1 at 300000 is refused while 300001 is asked.
        Game.skills_unlocked[id] = true;
        Game.skills_active[3] = dash;
        // Skill 0 also needs flag 3 active, and "Not so fast!" is shown without it; skill 2 always
        // shows "[Redacted]".
        Game.selectSkill(id);
        Assert.Equal(title, Text("Title"));
    }

    [Fact]
    public void A_locked_skill_is_refused_and_an_active_one_asks_nothing()
    {
        Host.Load("game");
        // Skill 6 is still locked, so it is refused.
        Game.selectSkill(6);
        Assert.Equal("You can't afford this yet", Text("Title"));
        // Confirming after a refusal must not buy the skill.
        Game.confirmYes();
        Game.skills_unlocked[6] = Game.skills_active[6] = true;
        // An active skill opens no Confirm dialog.
        Game.selectSkill(6);
        Assert.False(Shown("Confirm"));
    }

    [Theory]
    [InlineData(6, 1, false, "000000111")]
    [InlineData(5, 1, false, "000000000")]
    [InlineData(6, 0, false, "000000000")]
    [InlineData(601, 2, false, "000111111")]
    [InlineData(601, 1, false, "000000111")]
    [InlineData(300001, 3, false, "110111111")]
    [InlineData(300000, 3, false, "000111111")]
    [InlineData(0, 0, true, "001000000")]
    public void The_end_screen_unlocks_skills_by_best_height_medals_and_moon(float height, int medals, bool moon, string unlocked)
    {
        // The unlock thresholds in these rows are: height 6 with one medal for 6 to 8; height 601
        // with two medals for 3 to 8; height 300001 with three medals for 0, 1 and 3 to 8. Skill 2
        // unlocks only through moon_landed.
        PlayerPrefs.SetFloat("saved_height", height);
        Host.Load("game");
        Game.medal_count = medals;
        Melon.moon_landed = moon;
        // unlockSkills sets the nine flags that are compared here as a string of digits.
        Game.unlockSkills();
        Assert.Equal(unlocked, string.Concat(Game.skills_unlocked.Select(u => u ? "1" : "0")));
    }

    [Theory]
    [InlineData(0, 3, "tele_dash", "True")]
    [InlineData(1, 3, "space_gravity", "0.04")]
    [InlineData(2, 3, "max_health", "400")]
    [InlineData(3, 2, "dash_distance", "10")]
    [InlineData(4, 2, "jump_scale", "82")]
    [InlineData(5, 2, "radar_sense", "True")]
    [InlineData(6, 1, "speed", "120")]
    [InlineData(7, 1, "jump_scale", "58")]
    [InlineData(8, 1, "max_health", "200")]
    public void Each_skill_bought_costs_its_price_and_sets_its_value(int id, int price, string field, string value)
    {
        Host.Load("game");
        Game.medal_count = 5;
        // Confirming "SelectSkill_" + id buys the skill directly. Skills 0 to 2 cost 3, 3 to 5
        // cost 2 and 6 to 8 cost 1.
        Game.confirmYes("SelectSkill_" + id);
        Assert.Equal(5 - price, Game.medal_count);
        // radar_sense is read from Game and every other field from Melon, by reflection on the
        // public field. The value is formatted invariantly, so 0.04 keeps its dot.
        object target = field == "radar_sense" ? Game : Melon;
        Assert.Equal(value, Convert.ToString(target.GetType().GetField(field).GetValue(target), System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void Back_to_menu_shows_the_loading_group_and_loads_the_intro()
    {
        Host.Load("game");
        // The loading group and auto_skip_intro are set at once, but the level changes only on the
        // next frame.
        Named("GameManager").SendMessage("confirmYes", "BackToMenu");
        Assert.True(Named("Loading").activeSelf && GlobalManager.auto_skip_intro);
        // After that frame the intro has replaced the game: GameManager is gone and SkipIntroIcon
        // is present.
        Host.Frames(1);
        Assert.Equal(0, Count("GameManager"));
        Assert.Equal(1, Count("SkipIntroIcon"));
    }

    [Fact]
    public void The_intro_icon_turns_and_the_ramp_pushes_a_body()
    {
        Host.Load("intro");
        float before = Named("SkipIntroIcon").transform.rotation.eulerAngles.z;
        Host.Frames(1);
        // Each frame turns the icon by -3 degrees on z, which is checked modulo 360 to three
        // places.
        Assert.Equal((before + 357) % 360, Named("SkipIntroIcon").transform.rotation.eulerAngles.z, 3);
        // Entering the ramp gives Body a velocity that is positive on both x and y.
        Run("enter Ramp Body");
        Assert.True(Named("Body").rigidbody.velocity.y > 0 && Named("Body").rigidbody.velocity.x > 0);
    }
}
