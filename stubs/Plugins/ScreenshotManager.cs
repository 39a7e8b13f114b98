// Stand-in for the screenshot plugin: saves the screen (blank here, nothing draws) as a PNG
// in an album under the data folder, then tells the scene through ScreenshotSaved(path).
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    public static IEnumerator Save(string fileName, string albumName, bool callback)
    {
        yield return new WaitForEndOfFrame();
        string folder = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + ".png");
        File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        System.Console.WriteLine("screenshot saved: " + path);
        if (callback)
        {
            foreach (var go in Engine.Objects)
                if (go.activeInHierarchy) go.SendMessage("ScreenshotSaved", path);
        }
    }
}
