using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using ArCommon;
using EasyAR;
using LitJson;
using UnityEngine;
using Xunit;

public class LoadingTests
{
    /// <summary>
    /// Throws an invalid cast if any tracker target is not an ImageTargetLoading.
    /// </summary>
    static ImageTargetLoading[] Bound(Loading loading)
    {
        return loading.tracker.Targets.Cast<ImageTargetLoading>().ToArray();
    }

    [Fact]
    public void StartMakesTheFoldersAndLaysOutTheButtons()
    {
        Scene.Clean();
        Loading loading = Scene.Start(true);
        Assert.All(new[] { "targets", "videos", "captures" }, dir => Assert.True(Directory.Exists(Path.Combine(Scene.Dir, dir))));
        var layout = new[] { loading.Btn, loading.Btn2, loading.Btn3 }.Select(btn => btn.GetComponent<RectTransform>()).Select(rt => rt.sizeDelta + " " + rt.position);
        // On the 1080 by 1920 screen the buttons are 150 square and centred 75 above the bottom
        // (1920 - 75 = 1845), at x 75, at 540 (the centre) and at 1005 (1080 - 75).
        Assert.Equal(new[] { "(150, 150) (1005, 1845, 0)", "(150, 150) (75, 1845, 0)", "(150, 150) (540, 1845, 0)" }, layout);
    }

    [Fact]
    public void ScannedThemeIsSavedBoundAndShownOnce()
    {
        Scene.Clean(Scene.Theme("old", 1));
        Loading loading = Scene.Start(true);
        ThemeEntity theme = Scene.Theme("new", 3, "a.png", "b.png");
        foreach (TargetEntity target in theme.targets)
            File.WriteAllText(Tools.LocalTarget(target.img_path), "cached");
        string message = JsonMapper.ToJson(new ThemeWrapper { content = theme });
        loading.gameObject.SendMessage("SearchTarget", message);
        // The tip shows as soon as the message arrives, before any frame is stepped.
        Assert.True(loading.tips.gameObject.activeSelf);
        Scene.Run();
        // Sending the same theme again must add nothing: two targets and one saved "new", not four
        // and two.
        loading.gameObject.SendMessage("SearchTarget", message);
        Assert.Equal(new[] { "old", "new" }, Tools.LoadData().Select(saved => saved.code));
        Assert.Equal(new[] { "a.png", "b.png" }, Bound(loading).Select(target => target.Name));
        Assert.All(Bound(loading), target =>
        {
            Assert.Equal(Tools.LocalTarget("http://api.arserver.example/" + target.Name), target.Path);
            // Size comes from the entity's x and y (1.2, 2), and code comes from the theme.
            Assert.Equal((1.2f, 2f, "new", 1), (target.Size.x, target.Size.y, target.code, target.Btns.Count));
        });
    }

    [Fact]
    public void TipHidesFourSecondsAfterItShows()
    {
        Scene.Clean();
        GameObject tips = Scene.Start(true).tips.gameObject;
        tips.SetActive(true);
        // At 3.9 s the tip still shows and at 4.1 s it is hidden, so the timeout lies between the
        // two.
        Engine.Step(3.9f);
        Assert.True(tips.activeSelf);
        Engine.Step(0.2f);
        Assert.False(tips.activeSelf);
    }

    [Fact]
    public void OfflineStartBindsTheSavedTargetsFromTheCache()
    {
        Scene.Clean(Scene.Theme("t1", 1, "a.png"), Scene.Theme("t2", 1, "b.png"));
        Loading loading = Scene.Start(true);
        Scene.Run();
        Assert.Equal(new[] { "t1", "t2" }, Bound(loading).Select(target => target.code));
        Assert.All(Bound(loading), target => Assert.Equal("cached", File.ReadAllText(target.Path)));
    }

    static int FreePort()
    {
        // Port 0 lets the system choose a port; the listener is stopped, so the port is free for
        // the server or stays closed.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void OnlineStartRefreshesNewerThemesFromTheServer()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        ThemeEntity newer = Scene.Theme("t1", 5, "a2.png"), same = Scene.Theme("t2", 1, "b2.png");
        same.title = "server";
        File.WriteAllText(Path.Combine(folder, "themes.json"), JsonMapper.ToJson(new[] { newer, same }));
        File.WriteAllText(Path.Combine(folder, "a2.png"), "image a");
        File.WriteAllText(Path.Combine(folder, "b2.png"), "image b");
        int port = FreePort();
        HttpListener server = ArServer.Serve(folder, port);
        // Every HttpClient without its own proxy, including those made by WWW, now sends its
        // requests to the local server. This must be set before Scene.Start.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        Scene.Clean(Scene.Theme("t1", 1, "a.png"), Scene.Theme("t2", 1, "b.png"));
        Loading loading = Scene.Start(false);
        Scene.Run();
        server.Stop();
        var saved = Tools.LoadData();
        // t1's served last_update of 5 is newer than the saved 1, so its saved entry is replaced
        // by the served one with a2.png.
        Assert.Equal(("a2.png", 5L), (saved[0].targets[0].name, saved[0].last_update));
        // t2 has the same last_update as the saved one, so it keeps b.png, and its title stays
        // null instead of the served "server".
        Assert.Equal(("b.png", null), (saved[1].targets[0].name, saved[1].title));
        Assert.Equal(new[] { "image a", "image b" }, Bound(loading).Select(target => File.ReadAllText(target.Path)));
    }

    [Fact]
    public void ServerDownLogsTheErrorRestoresTheSavedTargetsAndCachesNoFailedImage()
    {
        // Nothing listens on the freed port, so every request fails to connect.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
        Scene.Clean(Scene.Theme("t1", 1, "a.png"));
        StringWriter errors = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        Loading loading = Scene.Start(false);
        Scene.Run();
        Console.SetError(stderr);
        Assert.NotEmpty(errors.ToString());
        Assert.Equal(new[] { "a.png" }, Bound(loading).Select(target => target.Name));
        loading.gameObject.SendMessage("SearchTarget", JsonMapper.ToJson(new ThemeWrapper { content = Scene.Theme("t2", 1, "c.png") }));
        Scene.Run();
        // The failed download of c.png must leave no file at its cache path.
        Assert.False(File.Exists(Tools.LocalTarget("http://api.arserver.example/c.png")));
    }
}
