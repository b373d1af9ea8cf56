// The host's part, standing in for the Unity player (not the game): it loads the game's scene (the objects
// and scripts the scene holds, named as a scene file names them), then runs the engine stand-in's player loop
// frame after frame in real time, until Application.Quit is called or the seconds given on the command line
// have passed. The game's log (Debug.Log*) goes to the console.
//   dotnet run --project stubs/UnityPlayer -- [seconds]
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // The scene: each object with the scripts on it, in the order Unity wakes them (Bootstrap first).
    private static readonly string[][] Scene =
    {
        new[] { "Bootstrap", "UniWebMessageQueue", "WWWResourceLoader", "ResourcesResourceLoader", "AllResourcesResourceLoader", "Bootstrap" },
        new[] { "Main Camera", "UnityEngine.Camera" },
        new[] { "DBCache", "DBCache", "DBCacheConfig" },
        new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem", "UnityEngine.EventSystems.TouchInputModule", "UnityEngine.EventSystems.StandaloneInputModule" },
        new[] { "Navigator", "Navigator" },
        new[] { "PaymentModule", "Alvario.Modules.Payment.PaymentModule" },
        new[] { "DragDropManager", "DragDropManager" },
        new[] { "Cutscenes", "CutsceneComponent" },
        new[] { "Popups", "PopupManager" },
        new[] { "ToolTips", "ToolTipManager" },
        new[] { "Pins", "PinUIRenderManager" },
    };

    public static int Main(string[] args)
    {
        double seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
        Assembly game = Assembly.Load("Quatatia");
        Assembly[] assemblies = { game, typeof(GameObject).Assembly, Assembly.Load("Plugins") };
        Type[] all = assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
        Type[][] scripts = Scene.Select(o => o.Skip(1).Select(n => all.FirstOrDefault(t => t.FullName == n || t.Name == n)).ToArray()).ToArray();
        string missing = string.Join(", ", Scene.SelectMany(o => o.Skip(1)).Where(n => !all.Any(t => t.FullName == n || t.Name == n)));
        if (missing.Length > 0)
        {
            Console.Error.WriteLine("The scene's scripts are not in the build: " + missing);
            return 1;
        }
        SceneLoading.Load(create =>
        {
            for (int i = 0; i < Scene.Length; i++)
            {
                GameObject go = create(Scene[i][0]);
                foreach (Type script in scripts[i])
                {
                    go.AddComponent(script);
                }
            }
            // the scene's camera, tagged as Unity's new scenes tag it
            GameObject.Find("Main Camera").tag = "MainCamera";
            // Bootstrap's input modules
            GameObject events = GameObject.Find("EventSystem");
            Component bootstrap = GameObject.Find("Bootstrap").GetComponent(scripts[0].Last());
            bootstrap.GetType().GetField("TouchInput").SetValue(bootstrap, events.GetComponent(scripts[3][1]));
            bootstrap.GetType().GetField("MouseInput").SetValue(bootstrap, events.GetComponent(scripts[3][2]));
            // the serialized fields the scene sets: each UI object a script names (canvases, overlays, the
            // advisor's container) is an object of that name with that component; an overlay image has its own canvas
            foreach (Component script in GameObject.FindObjectsOfType<Component>().Where(c => c.GetType().Assembly == game).ToArray())
            {
                // Unity deserializes a public list or array field as an empty one
                foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => f.GetValue(script) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))))
                {
                    field.SetValue(script, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
                }
                foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => f.GetValue(script) == null && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))))
                {
                    GameObject ui = GameObject.Find(field.Name) ?? create(field.Name);
                    if (field.FieldType == typeof(GameObject))
                    {
                        field.SetValue(script, ui);
                        continue;
                    }
                    if (field.FieldType == typeof(UnityEngine.UI.Image))
                    {
                        ui.AddComponent<Canvas>();
                    }
                    field.SetValue(script, ui.GetComponent(field.FieldType) ?? ui.AddComponent(field.FieldType));
                }
            }
        });
        Stopwatch clock = Stopwatch.StartNew();
        while (!PlayerLoop.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
        {
            PlayerLoop.Step();
            double ahead = PlayerLoop.FrameDeltaTime * (Time.frameCount) - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
        Console.WriteLine(PlayerLoop.QuitRequested ? "Application.Quit called" : "Ran for " + args[0] + " s");
        PlayerLoop.Shutdown();
        return 0;
    }
}
