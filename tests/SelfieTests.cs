/*
 * Loads the selfie or game scene and drives SelfieManager on Main Camera through direct calls and
 * sent messages. It reads back the webcam texture on camera_texture, the face sprite, the panels
 * shown and the files under persistentDataPath. Cam reads the texture again on every access, so
 * after changeCam it returns the new camera's texture.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The selfie scene's cameras, faces and photos, and the score screenshot.
public class SelfieTests : SceneTest
{
    static SelfieManager Selfie { get { return Get<SelfieManager>("Main Camera"); } }
    static WebCamTexture Cam { get { return (WebCamTexture)Named("camera_texture").renderer.material.mainTexture; } }

    [Fact]
    public void The_front_camera_starts_counter_rotated_and_cameras_and_faces_cycle()
    {
        Host.Load("selfie");
        Assert.Equal("front", Cam.deviceName);
        Assert.True(Cam.isPlaying && Shown("ChangeCam"));
        // The quad is turned by 360 minus the camera's video rotation angle.
        Assert.Equal(360 - Cam.videoRotationAngle, Named("camera_texture").transform.rotation.eulerAngles.z);
        Assert.Equal("selfie", GlobalManager.screen_capture_mode);
        var front = Cam;
        Run("send \"Main Camera\" changeCam");
        Assert.Equal("back", Cam.deviceName);
        Assert.False(front.isPlaying);
        Run("send \"Main Camera\" changeCam");
        Assert.Equal("front", Cam.deviceName);
        // There are fourteen faces. For i from 1 to 13 the expected names are 1 to 13, and 14 % 14
        // gives 0, back to the first face.
        for (int i = 1; i <= 14; i++)
        {
            Run("send \"Main Camera\" changeMelvin");
            Assert.Equal("selfie_face_" + i % 14, Get<SpriteRenderer>("selfie_face").sprite.name);
        }
    }

    [Fact]
    public void A_photo_is_saved_shown_and_shared_on_android_only()
    {
        Host.Load("selfie");
        Selfie.takePhoto();
        Assert.False(Shown("TextHelp") || Shown("ChangeCam"));
        // Output captures what the two frames print, and the clang sound must appear among it.
        Assert.Contains("sound: clang", Output(() => Host.Frames(2)));
        // Single throws unless exactly one photo is in the album.
        string path = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Melvin Selfies")).Single();
        Assert.True(Shown("ShareGroup"));
        var photo = Named("photo_texture").renderer.material.mainTexture;
        Assert.Equal((Screen.width, Screen.height), (photo.width, photo.height));
        // Off Android, share prints nothing. Once the platform is set to Android, its output holds
        // the photo's path in quotes.
        Assert.Equal("", Output(Selfie.share));
        Application.platform = RuntimePlatform.Android;
        Assert.Contains("\"" + path + "\"", Output(Selfie.share));
    }

    [Fact]
    public void Share_score_saves_a_screenshot_in_its_album()
    {
        Host.Load("game");
        Run("send GameManager shareScore", "frames 1");
        // The album must hold exactly one file, and it must end in .png.
        Assert.EndsWith(".png", Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Melvin Scores")).Single());
    }
}
