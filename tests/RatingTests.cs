/*
 * Runs a real score server on a free loopback port and points Server.Url at it, so rating, sign-in
 * and upload go over HTTP. Other tests cover an unreachable server and friend lookups sent in
 * pages. Statics each test changes (Server.Url, FB.Users, FB.Friends) are put back after use.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class RatingTests
{
    /// <summary>
    /// Reads the named Text of each row in hierarchy order, so comparing arrays also checks row
    /// order.
    /// </summary>
    private static string[] Rows(string child)
    {
        return TestGame.Screen.GetComponentsInChildren<MenuPlayerItem>()
            .Select(r => r.GetChild<UnityEngine.UI.Text>(child).text).ToArray();
    }

    [Fact]
    public void RatingJoinsServerScoresBestFirstAndSignInSendsTheBestScore()
    {
        // Binding port 0 makes the system pick a free port; the listener stops at once so the
        // score server can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new ScoreServer(port, Path.GetTempFileName() + ".json");
        new Thread(server.Run) { IsBackground = true }.Start();
        // Gives the server thread time to start listening before the first request.
        Thread.Sleep(200);
        var url = "http://127.0.0.1:" + port + "/";
        using (var http = new HttpClient())
        {
            // Two scores go straight to the server before the game starts, so the rating loads
            // them.
            http.GetStringAsync(url + "x?w=save&vid=2001&s=500&n=Ann").Wait();
            http.GetStringAsync(url + "x?w=save&vid=2002&s=3000&n=Bob").Wait();
        }
        var oldUrl = Server.Url;
        Server.Url = url;
        FB.Users["1001"] = "Al & Jo";
        try
        {
            var save = TestGame.Start();
            // A local best of 1200 is saved but not yet on the server, so before sign-in the list
            // shows only the two server entries.
            DataStorage.Player.BestScore = 1200;
            Saver.DoSave();
            TestGame.Click("btn_the_best");
            Assert.Equal(new[] { "Bob", "Ann" }, Rows("txt_name"));
            Assert.True(TestGame.Shown("btn_facebook"));

            TestGame.Click("btn_facebook");
            Assert.Equal("1001", DataStorage.Player.Vid);
            Assert.Equal("Al & Jo", DataStorage.Player.Name);
            Assert.True(TestGame.Shown("btn_facebook_logout"));
            using (var http = new HttpClient())
                Assert.Contains("\"score\":1200,\"name\":\"Al \\u0026 Jo\"", http.GetStringAsync(url + "x?w=top100").Result);

            // Restarting on the same save folder shows the sign-in was kept.
            TestGame.Start(save);
            TestGame.Click("player");
            Assert.IsType<Top100Wnd>(TestGame.Screen);
            Assert.True(TestGame.Shown("btn_facebook_logout"));
            Assert.Equal(new[] { "Bob", "Al & Jo", "Ann" }, Rows("txt_name"));
            Assert.Equal(new[] { "3000", "1200", "500" }, Rows("txt_rating"));
            // Only the signed-in player's row, second by score, has its select image enabled.
            Assert.Equal(new[] { false, true, false }, TestGame.Screen.GetComponentsInChildren<MenuPlayerItem>().Select(r => r.GetChild<UnityEngine.UI.Image>("select").enabled));

            TestGame.Click("btn_facebook_logout");
            Assert.False(FB.IsLoggedIn);
            Assert.IsType<MenuWnd>(TestGame.Screen);
            // The uploaded entry stays after logout because it lives on the server.
            Assert.Equal(new[] { "Bob", "Al & Jo", "Ann" }, Rows("txt_name"));

            // A fresh start on the same folder shows the sign-in button, so the logout was saved.
            TestGame.Start(save);
            TestGame.Click("btn_the_best");
            Assert.True(TestGame.Shown("btn_facebook"));
        }
        finally
        {
            Server.Url = oldUrl;
            FB.Users["1001"] = "Alex";
            server.Stop();
        }
    }

    [Fact]
    public void GameStartsWhenTheServerIsDown()
    {
        var oldUrl = Server.Url;
        // No score server listens here. The game must log the failure, still reach the menu and
        // load no users.
        Server.Url = "http://127.0.0.1:9/";
        TestGame.Start();
        Server.Url = oldUrl;
        Assert.Contains("request failed", TestGame.Log.ToString());
        Assert.IsType<MenuWnd>(TestGame.Screen);
        Assert.Empty(FacebookData.Users);
    }

    [Fact]
    public void FriendsArePagedTwentyFiveAtATime()
    {
        TestGame.Start();
        var friends = FB.Friends.ToList();
        FB.Friends.Clear();
        // Sixty friends take pages of 25, 25 and 10. All 60 marked as friends proves the last
        // partial page is fetched.
        FB.Friends.AddRange(Enumerable.Range(5000, 60).Select(i => i.ToString()));
        try
        {
            FacebookData.LoadFriendsInfo();
            Assert.Equal(60, FacebookData.Users.Count(u => u.IsFriend));
        }
        finally
        {
            FB.Friends.Clear();
            FB.Friends.AddRange(friends);
        }
    }
}
