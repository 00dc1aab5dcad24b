using System.IO;
using System.Linq;
using System.Threading;
using ArCommon;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The data folder and the scene, as the example builds them; Tools keeps its folders from the first use on.
static class Scene
{
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "arcommon-tests");

    // Empties the data folder, then saves the themes given with their images cached.
    public static void Clean(params ThemeEntity[] saved)
    {
        Application.persistentDataPath = Dir;
        if (Directory.Exists(Dir))
            Directory.Delete(Dir, true);
        if (saved.Length == 0)
            return;
        Tools.CheckDirs();
        Tools.SaveData(saved.ToList());
        foreach (TargetEntity target in saved.SelectMany(theme => theme.targets))
            File.WriteAllText(Tools.LocalTarget(target.img_path), "cached");
    }

    public static ThemeEntity Theme(string code, long lastUpdate, params string[] images)
    {
        return new ThemeEntity
        {
            code = code,
            last_update = lastUpdate,
            btns = new[] { new BtnEntity() }.ToList(),
            targets = images.Select(image => new TargetEntity { name = image, img_path = "http://api.arserver.example/" + image, x = 1.2f, y = 2 }).ToList()
        };
    }

    public static Loading Start(bool offline)
    {
        Loading loading = Program.Build(Dir, offline);
        Engine.Step(0);
        return loading;
    }

    // Steps frames until no coroutine is left.
    public static void Run()
    {
        for (int i = 0; Engine.Running && i < 1000; i++)
        {
            Thread.Sleep(10);
            Engine.Step(0.02f);
        }
    }
}
