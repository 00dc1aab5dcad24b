/*
 * Checks Tools: a URL's local path is its MD5 hex under targets with .jpg or under videos with
 * .mp4, and saved themes load back through LoadData, which gives null when nothing was saved.
 */
using System.IO;
using ArCommon;
using Xunit;

public class ToolsTests
{
    [Fact]
    public void LocalPathsAreNamedByTheUrlsMd5()
    {
        Scene.Clean();
        // The MD5 of "hello" pins lowercase hex with no separators.
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", Tools.MD5Encrypt("hello"));
        string url = "http://api.arserver.example/img/a.jpg";
        Assert.Equal(Path.Combine(Scene.Dir, "targets", Tools.MD5Encrypt(url) + ".jpg"), Tools.LocalTarget(url));
        Assert.Equal(Path.Combine(Scene.Dir, "videos", Tools.MD5Encrypt(url) + ".mp4"), Tools.LocalVideo(url));
    }

    [Fact]
    public void SavedThemesLoadBack()
    {
        Scene.Clean();
        Assert.Null(Tools.LoadData());
        Scene.Clean(Scene.Theme("t1", 7, "a.png"), Scene.Theme("t2", 1));
        var themes = Tools.LoadData();
        Assert.Equal(new[] { "t1", "t2" }, themes.ConvertAll(theme => theme.code));
        Assert.Equal(7, themes[0].last_update);
        Assert.Single(themes[0].btns);
        TargetEntity target = themes[0].targets[0];
        Assert.Equal(("a.png", "http://api.arserver.example/a.png", 1.2f, 2f), (target.name, target.img_path, target.x, target.y));
    }
}
