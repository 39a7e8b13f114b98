// The scenes the scripts expect, built in code as the Unity editor would hold them: every
// object, component, inspector value, prefab and (blank) asset that the scripts look up.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// A null parent leaves the new object at the root of the scene.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    static GameObject Off(GameObject go) { go.SetActive(false); return go; }

    /// <summary>
    /// Each helper returns its object so calls can nest, as in At(Tagged(Make(...))); z defaults to
    /// 0, and only the two cameras are placed at -10.
    /// </summary>
    static GameObject At(GameObject go, float x, float y, float z = 0) { go.transform.position = new Vector3(x, y, z); return go; }

    static GameObject Tagged(GameObject go, string tag) { go.tag = tag; return go; }

    // Blank art and sounds, and the prefabs, each named by its path.
    public static void Assets()
    {
        // Each melon sprite exists plain and with a "_hallo" suffix, giving four: melon,
        // melon_space, melon_hallo and melon_space_hallo.
        foreach (var v in new[] { "", "_hallo" })
        {
            foreach (var t in new[] { "melon", "melon_space" }) Resources.Add("Textures/" + t + v, new Sprite { name = t + v });
        }
        foreach (var t in new[] { "find", "showtop" }) Resources.Add("Textures/" + t, new Sprite { name = t });
        // Each skills path holds nine sprites, skills_a_0 to skills_a_8 and so on; LoadAll returns
        // all nine, while Load returns only the first.
        foreach (var t in new[] { "skills_a", "skills_b", "skills_c" })
            Resources.Add("Textures/" + t, Enumerable.Range(0, 9).Select(i => new Sprite { name = t + "_" + i }).ToArray());
        for (int i = 0; i < 14; i++) Resources.Add("Selfies/selfie_face_" + i, new Sprite { name = "selfie_face_" + i });
        foreach (var s in "wiii clang birdkill pof helmet_bounce helmet_bounce2 bounce_4 bounce_2 crock ohh ohh_hallo wehe wehe_hallo helmet_crack".Split(' '))
            Resources.Add("Sounds/" + s, new AudioClip { name = s });

        // Obstacle registers the same object under both "prefabs/JuanLimon" and
        // "prefabs/JuanLimon_hallo"; lookups ignore case, so "prefabs/" and "Prefabs/" paths are
        // found alike.
        var juan = Obstacle("JuanLimon", typeof(MovingJuan));
        Make("JuanLimon_eye_l", juan); Make("JuanLimon_eye_r", juan);
        var bird = Obstacle("bird", typeof(MovingBird));
        Make("Bird", bird, typeof(Animator)); Off(Make("plumas", bird));
        Obstacle("mir", typeof(MovingSatellite));
        Obstacle("cloud", typeof(MovingCloud));
        Obstacle("satellite", typeof(MovingSatellite));
        Obstacle("asteroid", typeof(MovingAsteroid));
        Obstacle("pete", typeof(MovingPete));
        Obstacle("BlackHole");
        // The eight parts, part1 to part8, are made before Resources.Add runs, so MakeAsset's walk
        // over the children takes them out of the scene along with the parent.
        var broken = new GameObject("BrokenMelon");
        for (int i = 1; i < 9; i++) Make("part" + i, broken, typeof(SpriteRenderer), typeof(Rigidbody2D));
        Resources.Add("Prefabs/BrokenMelon", broken);
        Resources.Add("Prefabs/AdMobPlugin", new GameObject("AdMobPlugin"));
    }

    static GameObject Obstacle(string name, params Type[] mover)
    {
        // Every obstacle carries a SpriteRenderer, a Rigidbody2D and an ObstacleResetter, followed
        // by whatever mover types are passed; BlackHole passes none.
        var go = new GameObject(name, new[] { typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(ObstacleResetter) }.Concat(mover).ToArray());
        // With gravityScale 0, Physics.Step moves the obstacle only by its own velocity.
        go.rigidbody2D.gravityScale = 0;
        Resources.Add("prefabs/" + name, go);
        Resources.Add("prefabs/" + name + "_hallo", go);
        return go;
    }

    /// <summary>
    /// These are the names Host.Load accepts; Build relies on that check.
    /// </summary>
    public static readonly string[] Levels = { "game", "intro", "selfie" };

    public static void Build(string level)
    {
        // Any name other than game or intro builds the selfie scene, so callers must check Levels
        // first.
        if (level == "game") Game();
        else if (level == "intro") Intro();
        else Selfie();
    }

    static void Game()
    {
        var gm = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        // The melon starts at y -3.48, the ground's height, so Host.Frames holds it there from the
        // first frame.
        var melonObject = At(Make("Melon", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(MelonController2D)), 0, -3.48f);
        var melon = melonObject.GetComponent<MelonController2D>();
        melon.tele_fx = Off(Make("Tele", melonObject));
        Off(Make("BrokenHelmet", melonObject));
        // The bar has no gravity, so it hangs at (4, 2) unless something gives it a velocity.
        At(Tagged(Make("Bar", null, typeof(SpriteRenderer), typeof(Rigidbody2D)), "bar"), 4, 2).rigidbody2D.gravityScale = 0;
        At(Tagged(Make("Bed", null, typeof(SpriteRenderer)), "bed"), 8, -3.48f);
        // Host.Frames finds the floor by this "ground" tag and uses its y as the floor height.
        At(Tagged(Make("Ground", null, typeof(SpriteRenderer)), "ground"), 0, -3.48f);
        // moon is placed at (12, 700) and mars at (-20, 1600), both tagged obstacle, and each is
        // handed to the melon by reference.
        melon.moon = At(Tagged(Make("moon", null, typeof(SpriteRenderer)), "obstacle"), 12, 700);
        melon.mars = At(Tagged(Make("mars", null, typeof(SpriteRenderer)), "obstacle"), -20, 1600);
        Make("SoundManager", null, typeof(AudioSource));
        for (int i = 1; i < 5; i++) Make("Music" + i, null, typeof(AudioSource));
        At(Make("Main Camera", null, typeof(Camera), typeof(FollowingCamera)), 0, 0, -10);
        // The UI camera sits far from play at (100, 100). With orthographicSize 1 on the 480 by
        // 800 screen, ScreenToWorldPoint maps the screen to a view 2 units tall and 2 × 0.6 = 1.2
        // wide around that point.
        var ui = At(Make("UICamera", null, typeof(Camera)), 100, 100, -10);
        ui.camera.orthographicSize = 1;
        Make("GloboMan", null, typeof(GlobalManager)).GetComponent<GlobalManager>().loading_group = Off(Make("Loading", null));

        var hud = Make("HUD", null);
        gm.powerBar = Make("PowerBar", Make("PowerBarPosition", hud), typeof(Animator));
        gm.resetButton = Make("ResetButton", hud);
        Make("GUIBar", hud);
        Make("HeightText", hud, typeof(TextMesh));
        // GameManager and the melon share the same LifeBar object, and likewise the same Tutor
        // group below.
        gm.lifeBar = melon.lifeBar = Make("LifeBar", hud);
        Make("Life", gm.lifeBar);
        gm.newRecordText = Off(Make("NewRecord", hud));
        Make("NewRecord_text", hud, typeof(TextMesh));
        // Nine icons on and nine off, icon_0 to icon_8 and icon_off_0 to icon_off_8, matching the
        // nine sprites in each skills sheet.
        gm.skillIcons = Enumerable.Range(0, 9).Select(i => Make("icon_" + i, hud)).ToArray();
        gm.skillIcons_off = Enumerable.Range(0, 9).Select(i => Make("icon_off_" + i, hud)).ToArray();
        gm.limitLeft = Make("LimitLeft", hud);
        gm.limitRight = Make("LimitRight", hud);
        gm.tutorGroup = melon.tutorGroup = Make("Tutor", hud);
        foreach (var t in new[] { "tutor_jump", "tutor_skills", "tutor_restart", "tutor_move", "tutor_health" }) Make(t, gm.tutorGroup);
        gm.resetNotice = Off(Make("ResetNotice", hud));
        gm.failZone = Make("FailZone", null);

        gm.endScreen = Off(Make("EndScreen", null));
        // Six end screens are built, each with its own "Height" TextMesh and SkillsGlow sprite;
        // all start inactive under an inactive EndScreen.
        foreach (var e in new[] { "Death", "Success", "Fault", "Fail", "Moon", "Mars" })
        {
            var screen = Off(Make(e, gm.endScreen));
            Make("Height", screen, typeof(TextMesh));
            Make("SkillsGlow", screen, typeof(SpriteRenderer));
        }
        gm.confirm = Off(Make("Confirm", null));
        // Three dialogs, YesNo, Ok and Type, each with a Title and Subtitle TextMesh under the
        // inactive Confirm object.
        foreach (var d in new[] { "YesNo", "Ok", "Type" })
        {
            var dialog = Off(Make(d, gm.confirm));
            Make("Title", dialog, typeof(TextMesh));
            Make("Subtitle", dialog, typeof(TextMesh));
        }
        gm.scores = Off(Make("Scores", null));
        Make("ShowScores", gm.scores, typeof(SpriteRenderer));
        Make("ScoresResults", gm.scores, typeof(TextMesh));
        // Ten score lines, Line_1 to Line_10, each with a Name and a Height TextMesh.
        for (int i = 1; i < 11; i++)
        {
            var line = Make("Line_" + i, gm.scores);
            Make("Name", line, typeof(TextMesh));
            Make("Height", line, typeof(TextMesh));
        }
        gm.skillScreen = Off(Make("Skills", null));
        for (int i = 0; i < 9; i++) Make("skill_" + i, gm.skillScreen, typeof(SpriteRenderer));
        Make("MedalCount", gm.skillScreen, typeof(TextMesh));
        Make("BestHeight", gm.skillScreen, typeof(TextMesh));

        gm.movingStarsUp = Off(Make("StarsUp", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        gm.movingStarsDown = Off(Make("StarsDown", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        melon.indicator_group = Make("Indicators", null);
        // Five indicator chains, each built as indicator_i, then indicator, then icons, with five
        // icon children: moon, mars, juan, bhole and warning.
        for (int i = 0; i < 5; i++)
        {
            var icons = Make("icons", Make("indicator", Make("indicator_" + i, melon.indicator_group)));
            foreach (var icon in new[] { "moon", "mars", "juan", "bhole", "warning" }) Make(icon, icons);
        }
        melon.indicator_bed_group = Make("IndicatorBed", null);
        Make("indicator_bed", melon.indicator_bed_group);
        melon.reentry_fx = Off(Make("Reentry", null));

        gm.playerMelon = melonObject;
        gm.UICam = melon.UICam = ui;
        gm.max_width = 40;
        // The melon's inspector values: GameManager's defaults, and a jump that clears the bar.
        melon.speed = gm.def_rotate_speed; melon.linear_speed = gm.def_linear_speed;
        melon.space_speed = gm.def_sp_rotate_speed; melon.space_linear_speed = gm.def_sp_linear_speed;
        melon.jump_scale = gm.def_jump_scale; melon.hardness = gm.def_hardness;
        melon.space_hardness = gm.def_sp_hardness; melon.space_gravity = gm.def_sp_gravity;
        melon.dash_distance = gm.def_dash_distance;
        melon.jump_force = 100;
        melon.space_height = 290;
        melon.radar_range = 60;
    }

    static void Intro()
    {
        Make("SkipIntroIcon", null, typeof(skipIntroIconRotate));
        At(Make("Ramp", null, typeof(Collider), typeof(RampController)), 0, -2);
        // Useful: the body has no gravity and the intro has no ground, so it moves only by a
        // velocity that something gives it.
        At(Make("Body", null, typeof(Collider), typeof(Rigidbody)), -1, -2).rigidbody.useGravity = false;
    }

    static void Selfie()
    {
        var selfie = Make("Main Camera", null, typeof(Camera), typeof(SelfieManager)).GetComponent<SelfieManager>();
        selfie.textHelp = Make("TextHelp", null, typeof(TextMesh));
        selfie.change_cam = Make("ChangeCam", null);
        selfie.shareGroup = Off(Make("ShareGroup", null));
        // photo_texture starts hidden with its ShareGroup; it and camera_texture carry a plain
        // Renderer, and Host.Show prints the size of its material's main texture once one is set.
        Make("photo_texture", selfie.shareGroup, typeof(Renderer));
        Make("camera_texture", null, typeof(Renderer));
        Make("selfie_face", null, typeof(SpriteRenderer));
        Make("click", null, typeof(AudioSource));
    }
}
