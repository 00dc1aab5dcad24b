// Does the engine's part for the scripts: builds the scene's objects on the Unity stand-in, steps the frames,
// and sends each line of standard input to Loading as native code sends SearchTarget.
// Usage: dotnet run --project example -- DATA_FOLDER [--offline] < messages
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ArCommon;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Sets a 1080 by 1920 screen, the data folder and the reachability, then hangs a prefab with
    /// an ImageTargetLoading, a tracker, three buttons and an inactive tips object on a new
    /// Loading; none of their scripts run until Engine.Step.
    /// </summary>
    public static Loading Build(string dataPath, bool offline)
    {
        Screen.width = 1080;
        Screen.height = 1920;
        Application.persistentDataPath = dataPath;
        Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        Loading loading = new GameObject().AddComponent<Loading>();
        loading.prefab = new GameObject();
        loading.prefab.AddComponent<ImageTargetLoading>();
        loading.tracker = new GameObject().AddComponent<TrackerBehaviour>();
        loading.Btn = UiButton();
        loading.Btn2 = UiButton();
        loading.Btn3 = UiButton();
        GameObject tips = new GameObject();
        tips.AddComponent<Toast>();
        // Tips starts hidden, which matches Main's tip flag of false, so only real changes get
        // printed.
        tips.SetActive(false);
        loading.tips = tips.transform;
        return loading;
    }

    static Button UiButton()
    {
        GameObject obj = new GameObject();
        // The RectTransform replaces the Transform, so GetComponent<RectTransform> finds it when
        // the layout is read.
        obj.AddComponent<RectTransform>();
        return obj.AddComponent<Button>();
    }

    public static void Main(string[] args)
    {
        Loading loading = Build(args[0], args.Contains("--offline"));
        // A zero step wakes and starts every active behaviour without advancing time, so the
        // button layout is already in place when it is printed.
        Engine.Step(0);
        foreach (Button btn in new[] { loading.Btn, loading.Btn2, loading.Btn3 })
        {
            RectTransform rt = btn.GetComponent<RectTransform>();
            Console.WriteLine("button size " + rt.sizeDelta + " at " + rt.position);
        }
        // Lines are read on a worker thread, with one read pending at a time, so frames keep
        // stepping while input waits.
        Task<string> input = Task.Run(Console.ReadLine);
        int bound = 0;
        bool tip = false;
        // The loop ends once input reaches end of stream and no coroutine is left.
        while (input != null || Engine.Running)
        {
            if (input != null && input.IsCompleted)
            {
                if (input.Result == null)
                {
                    input = null;
                }
                else
                {
                    loading.gameObject.SendMessage("SearchTarget", input.Result);
                    input = Task.Run(Console.ReadLine);
                }
            }
            // A 20 ms sleep per 0.02 s step keeps Engine.time close to wall time, so a 4 s wait
            // takes about 200 frames.
            Thread.Sleep(20);
            Engine.Step(0.02f);
            // bound never goes back, so only targets appended since the last frame are printed.
            for (; bound < loading.tracker.Targets.Count; bound++)
            {
                ImageTargetLoading target = (ImageTargetLoading)loading.tracker.Targets[bound];
                Console.WriteLine("target " + target.Name + " " + target.Path + " size " + target.Size + " code " + target.code + " btns " + target.Btns?.Count);
            }
            if (loading.tips.gameObject.activeSelf != tip)
            {
                tip = !tip;
                Console.WriteLine(tip ? "tip shows" : "tip hidden");
            }
        }
    }
}
