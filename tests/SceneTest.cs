using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets its own data folder and the example's game scene; the web goes through a
// proxy that nothing answers unless a test points it at the score server stand-in.
public abstract class SceneTest
{
    protected SceneTest()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("melon-test").FullName;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Time.timeScale = 1;
        Proxy(9);
    }

    protected static void Proxy(int port)
    {
        WebRequest.DefaultWebProxy = HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    protected static void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Execute(c);
    }

    protected static GameObject Named(string name) { return Host.Named(name); }
    protected static T Get<T>(string name) where T : class { return Named(name).GetComponent<T>(); }
    protected static GameManager Game { get { return Get<GameManager>("GameManager"); } }
    protected static MelonController2D Melon { get { return Get<MelonController2D>("Melon"); } }
    protected static string Text(string name) { return Get<TextMesh>(name).text; }
    protected static bool Shown(string path) { return Named(path).activeInHierarchy; }

    // A full charge, then frames until the melon falls back toward the ground.
    protected static void JumpAndFall(int charge = 100)
    {
        Run("hold space " + charge);
        for (int i = 0; i < 3000 && !Melon.descending; i++) Host.Frames(1);
        Assert.True(Melon.descending);
    }

    protected static string Output(Action action)
    {
        var writer = new StringWriter();
        var console = Console.Out;
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(console); }
        return writer.ToString();
    }
}
