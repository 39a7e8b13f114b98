/*
 * Drives the scores screen through messages sent to GameManager. The first test uses a ScoreServer
 * reached through Proxy, the second runs with no server, and the third uses a listener that never
 * replies. The server and the proxy are set up before Host.Load, because the connection check
 * starts with the scene. The score that gets posted is the height saved in PlayerPrefs.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The scores screen through GameManager, against the score server stand-in and without it.
public class ScoresTests : SceneTest
{
    [Fact]
    public void A_posted_score_comes_back_in_the_top_ten_and_with_its_rank()
    {
        var server = new ScoreServer(0);
        // As a background thread, the server never keeps the test process alive.
        new Thread(server.Serve) { IsBackground = true }.Start();
        Proxy(server.Port);
        PlayerPrefs.SetFloat("saved_height", 20397.5f);
        PlayerPrefs.SetString("saved_height_text", "00020397.5Km");
        // The request registered here posts another player's score. Its hash is the md5 of height
        // 99999, text 00099999Km, the key and the device id, joined in that order.
        server.Answer("/Melon/savescore.php?name=Ann&height=99999&height_txt=00099999Km&hash="
            + GlobalManager.Md5Sum("9999900099999KmYOUR_SECRET_KEY" + SystemInfo.deviceUniqueIdentifier) + "&uid=" + SystemInfo.deviceUniqueIdentifier);
        Host.Load("game");
        // The connection check runs in the background; wait for it.
        Assert.True(SpinWait.SpinUntil(() => (bool)typeof(GameManager).GetField("is_connected", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game), 5000));
        Run("send GameManager showScoresScreen", "send GameManager toggleScores");
        Assert.Equal("Enter your name to post score", Text("Title"));
        // The typed "|" shows as "_", and the name is cut to "Melvin _ the Great". Height 20397.5
        // ranks #2, behind Ann's 99999.
        Run("type Melvin | the Great One", "send GameManager confirmYes", "frames 1");
        Assert.Equal("#2. Melvin _ the Great", Text("Name"));
        Assert.Equal("00020397.5Km", Text("Height"));
        Run("send GameManager toggleScores", "frames 1");
        Assert.Equal("#1. Ann", Text("Name"));
        Assert.Equal("#2. Melvin _ the Great", Named("Line_2").transform.Find("Name").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void Offline_the_scores_screen_says_whoops_and_explains_the_connection()
    {
        Host.Load("game");
        Run("send GameManager showScoresScreen", "send GameManager toggleScores");
        Assert.Equal("Whoops!", Text("Title"));
        Run("send GameManager confirmYes", "send GameManager getScores");
        Assert.False(Shown("Confirm"));
        Assert.StartsWith("It seems there is a problem", Text("ScoresResults"));
    }

    [Fact]
    public void A_stalled_network_does_not_hold_up_the_start()
    {
        // Port 0 lets the system pick a free port, and the next line reads that port back from the
        // endpoint.
        var stalled = new TcpListener(IPAddress.Loopback, 0);
        stalled.Start();
        Proxy(((IPEndPoint)stalled.LocalEndpoint).Port);
        var clock = Stopwatch.StartNew();
        Host.Load("game");
        // Loading must finish in under 5 seconds, even though the listener never answers.
        Assert.True(clock.Elapsed.TotalSeconds < 5);
        Run("send GameManager showScoresScreen", "send GameManager toggleScores");
        Assert.Equal("Whoops!", Text("Title"));
        stalled.Stop();
    }
}
