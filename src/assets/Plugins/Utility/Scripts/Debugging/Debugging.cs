/*
 * Editor-only garbage reporting, plus a switch for an on-screen debug overlay. In the editor, a
 * coroutine checks the logging flags every five seconds. When a flag is set, it forces full
 * collections, sums the kilobytes freed, and reads a static InstanceCount field from GameEntity
 * and from every loaded class implementing IGameEntityModule. Setting ExtendedInfo adds or removes
 * ExtendedDebugInfo. That component draws version, server, user id and frame-rate text, and
 * briefly shows a notice each time the lazy batch executes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using UnityEngine.Profiling;
using Random = UnityEngine.Random;

public class Debugging : MonoBehaviour
{
    /// <summary>
    /// Stays on until cleared, giving a report every five seconds.
    /// </summary>
    public bool LogGarbage;
    /// <summary>
    /// A one-shot request that is cleared after one report.
    /// </summary>
    public bool LogGarbageOnce;

    /// <summary>
    /// Write-only. It adds or destroys the overlay component on this GameObject, and does nothing
    /// if the overlay is already in the requested state.
    /// </summary>
    public bool ExtendedInfo
    {
        set
        {
            if (value && GetComponent<ExtendedDebugInfo>() == null)
            {
                gameObject.AddComponent<ExtendedDebugInfo>();
            }
            else if (!value && GetComponent<ExtendedDebugInfo>() != null)
            {
                Destroy(GetComponent<ExtendedDebugInfo>());
            }
        }
    }

	void Awake()
	{
	    StartCoroutine(Garbage());
        Profiler.maxNumberOfSamplesPerFrame = -1;
	}

    IEnumerator Garbage()
    {
        // Outside the editor, the coroutine yields once and ends without observing anything.
        if (Application.isEditor)
        {
            // The list of observed types is computed once, when the coroutine starts.
            var toObserve =
                new[] {typeof (GameEntity)}.Concat(
                    AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(each => each.GetTypes())
                        .Where(each => each.IsClass && typeof (IGameEntityModule).IsAssignableFrom(each)))
                    .ToArray();
            while (true)
            {
                if (LogGarbage || LogGarbageOnce)
                {
                    long ks = CollectAllGarbageReturnsCollectedKb();
                    var sb = new StringBuilder("[GC]Collected " + ks + " kBytes of Garbage");
                    sb.AppendLine();
                    foreach (var each in toObserve)
                        sb.AppendLine(LogInstances(each));

                    LogGarbageOnce = false;
                    // Both branches wait five seconds, so a flag set in the meantime is noticed at
                    // the next check.
                    yield return new WaitForSeconds(5.0f);
                }
                else
                    yield return new WaitForSeconds(5.0f);
            }
        }
      
        yield return null;
    }

    static int CollectAllGarbageReturnsCollectedKb()
    {
        // Starting at Int64.MaxValue makes sure the loop runs at least once.
        long oldAmount = Int64.MaxValue;
        long newAmount = 0;
        long collectedAmount = 0;
        // collect as long as old amount is still different from new amount (cf documentation GC.Collect)
        while (oldAmount != newAmount)
        {
            // Each pass adds the memory drop from one forced collection, and the loop ends when a
            // pass frees nothing. For example, 5,000,000 bytes before and 3,000,000 after adds
            // 2,000,000; if the next pass stays at 3,000,000, the loop stops.
            oldAmount = System.GC.GetTotalMemory(false);
            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            System.GC.WaitForPendingFinalizers();
            newAmount = System.GC.GetTotalMemory(true);
            // add collected amount
            collectedAmount = collectedAmount + (oldAmount - newAmount);
        }
        // Integer division truncates, so 2,000,000 bytes reports 1953 kB.
        return (int)(collectedAmount/1024);
    }

    /// <summary>
    /// Reads a public static field named InstanceCount by reflection. A type without that field
    /// produces the "cannot be determined" text instead.
    /// </summary>
    private string LogInstances(Type type)
    {
        try
        {
            return string.Format("Instances of {0}: {1}", type.Name,
                type.InvokeMember("InstanceCount", BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static,
                    null, null, null));
        }
        catch (MissingFieldException e)
        {
            return string.Format("Instances of {0} cannot be determined", type.Name);
        }
    }
}

/// <summary>
/// A full-screen IMGUI overlay that shows build info, user id and frame rates. It also shows a
/// centred "sending batch" line for about two seconds after each execution of the lazy batch.
/// </summary>
internal class ExtendedDebugInfo : MonoBehaviour
{
    private string basics;

    private string fpsLive;
    private string fpsAverage;
    private string userId;

    /// <summary>
    /// Length of the averaging window, in seconds.
    /// </summary>
    const float FPS_TICK = 0.5f;    // Take FPS at every n seconds
    float currentTick = 0;          // Measure time for the FPS counter

    int frameCount = 0;             // Counts how many frames from tick to tick

    public void Awake()
    {
        basics = string.Empty;
        // The header text is built once here. The user id and frame-rate lines are refreshed in
        // Update.
        basics += "\nVersion " + Bootstrap.GameVersion;
        basics += "\nServer:" + Bootstrap.ServerIp;
        StartCoroutine(LoadingRoutine());

    }

    private List<string> batchSend = new List<string>();
    /// <summary>
    /// Subscribed in LoadingRoutine. Each executed batch adds one line, and a separate coroutine
    /// removes a line two seconds later.
    /// </summary>
    private void OnBatchExecuted(GalsaNia.Quatatia.WebServices.Batches.ExecutionBatch batch, List<Dictionary<string, object>> serverCallOutpit)
    {
        batchSend.Add("sending batch");
        // Only the latest coroutine is kept in the field, but earlier ones keep running and each
        // removes one line.
        _batchSendFadeRoutine = StartCoroutine(BatchSendFadeRoutine());
    }

    Coroutine _batchSendFadeRoutine;

    IEnumerator BatchSendFadeRoutine()
    {
        yield return new WaitForSeconds(2.0f);
        // Removes the oldest line, so notices leave in the order they arrived.
        if (batchSend.Count > 0)
            batchSend.RemoveAt(0);
    }

    private IEnumerator LoadingRoutine()
    {
        // The service locator may not exist yet at Awake, so this polls once per frame until it
        // does.
        while (GalsaNia.Core.Service.ServiceLocator.Instance == null)
            yield return null;

        var batch = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.WebServices.Batches.IBatchManager>();
        batch.LazyBatch.ExecutionDelegate += OnBatchExecuted;
        // Kept so that OnDestroy can unsubscribe from the same batch manager.
        _batchManager = batch;
    }

    private GalsaNia.Quatatia.WebServices.Batches.IBatchManager _batchManager;

    private void OnDestroy()
    {
        if (_batchManager != null)
            _batchManager.LazyBatch.ExecutionDelegate -= OnBatchExecuted;
    }

    public void Update()
    {
        // // Count / sum
        currentTick += Time.deltaTime;
        frameCount++;

        if (currentTick >= FPS_TICK)
        {
            // Divides the frames counted in the window by the window length; for example, 30
            // frames gives "60 fps". The elapsed time can run slightly past 0.5 s, which the
            // division does not account for.
            fpsAverage = frameCount / FPS_TICK + " fps (" + FPS_TICK + "s average)";
            frameCount = 0;
            currentTick = 0;
        }
        // An instantaneous figure based on Unity's smoothed frame time, rounded to two decimals.
        fpsLive = Math.Round(1 / Time.smoothDeltaTime, 2) + " fps(realtime)";

        // The user id is looked up every frame until it is available, and then kept.
        if (userId == null)
        {
            var userManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>();
            if (userManager != null
                && userManager.User != null
                && userManager.User.Id.Value != null)
            {
                userId = userManager.User.Id.Value.ToString();
            }
        }
    }

    private void OnGUI()
    {
        print();
    }

    private void print()
    {
        string text = basics + "\nUser: " + userId + "\n" + fpsLive + "\n" + fpsAverage;
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();
        Rect rect = new Rect(0, 0, w, h);
        style.alignment = TextAnchor.UpperLeft;
        // Font size is 2% of screen height, using integer arithmetic; for example, a height of
        // 1080 gives 21.
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        GUI.Label(rect, text, style);

        // Batch notices are centred in the same full-screen rectangle, drawn over the corner text
        // with slightly lower opacity.
        if (batchSend.Count > 0)
        {
            string t = string.Empty;
            foreach (var s in batchSend)
                t += s + "\n";
            style.alignment = TextAnchor.MiddleCenter;
            style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, .8f);
            GUI.Label(rect, t, style);
        }
    }
}
