// The host's part, standing in for the Unity player (not the game): it loads the game's scene (the objects
// and scripts the scene holds, named as a scene file names them) and the prefabs the park's objects are shown
// with (engine assets, made here as the scene is), then runs the engine stand-in's player loop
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
    // The scene: each object ("parent/name") with the scripts on it, in the order Unity wakes them (Bootstrap first).
    private static readonly string[][] Scene =
    {
        new[] { "Bootstrap", "UniWebMessageQueue", "WWWResourceLoader", "ResourcesResourceLoader", "AllResourcesResourceLoader", "Bootstrap" },
        new[] { "Camera Rig" },
        new[] { "Camera Rig/Main Camera", "UnityEngine.Camera", "CameraComponent" },
        new[] { "DBCache", "DBCache", "DBCacheConfig" },
        new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem", "UnityEngine.EventSystems.TouchInputModule", "UnityEngine.EventSystems.StandaloneInputModule" },
        new[] { "Navigator", "Navigator" },
        new[] { "PaymentModule", "Alvario.Modules.Payment.PaymentModule" },
        new[] { "DragDropManager", "DragDropManager" },
        new[] { "Cutscenes", "CutsceneComponent" },
        new[] { "Popups", "PopupManager" },
        new[] { "ToolTips", "ToolTipManager" },
        new[] { "Pins", "PinUIRenderManager" },
        new[] { "ParkRender", "ParkRenderComponent" },
        new[] { "AgentRender", "AgentRenderComponent" },
    };

    // The prefabs (engine assets) the scene's scripts and the park's resource pack "prefabs_park" name, each with
    // the scripts the game's code reaches on it; a child as "name@x,y,z:script": the ticket office's queue for
    // the visitors who arrive, in front of it on the lane into the park (manifest_park). A visitor walks by its
    // animator's root motion (WalkCycle stands in for the walk clips). The UI objects a prefab's script names are
    // children of it (as the scene's are objects of the scene), and a list of a scene script's is filled with
    // the prefabs named after it ("Script.Field/<enum value>").
    private static readonly string[][] Prefabs =
    {
        new[] { "ParkRenderComponent.GameObjectBasePrefab", "GameEntityComponent" },
        new[] { "AgentRenderComponent.GameObjectBasePrefab", "AgentEntityComponent" },
        new[] { "prefabs/park/ticket_office", "queue@-1,0,0:OrderedQueuedActionSpot" },
        new[] { "prefabs/park/visitor_woman", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/visitor_man", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/visitor_boy", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/visitor_girl", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/lion", "AutoAnimationController", "UnityEngine.Animator", "AnimalAnimatorController", "AnimalMotion", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/rabbit", "AutoAnimationController", "UnityEngine.Animator", "AnimalAnimatorController", "AnimalMotion", "NPCController", "WalkCycle" },
        // the staff building's employees walk as the visitors do; the visitors buy at the store's counter beside the path
        new[] { "prefabs/park/employee_zookeeper", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/employee_gardener", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/employee_garbageman", "AutoAnimationController", "UnityEngine.Animator", "VisitorAnimatorController", "NPCController", "WalkCycle" },
        new[] { "prefabs/park/store_kiosk", "counter@-1,0,0:StoreActionSpot" },
        // the pin of each pin type over the park, following its object (PinUIRenderManager's list of them)
        new[] { "PinUIRenderManager.Prefabs/StandardPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/WaterPlantPin", "EntityInfoComponent", "pin@0,0,0:WaterPlantPin" },
        new[] { "PinUIRenderManager.Prefabs/RedPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/AccelerationPin", "EntityInfoComponent", "pin@0,0,0:AccelerationPin" },
        new[] { "PinUIRenderManager.Prefabs/MoodPin", "EntityInfoComponent", "pin@0,0,0:MoodPin" },
        new[] { "PinUIRenderManager.Prefabs/WastePin", "EntityInfoComponent", "pin@0,0,0:CollectWastePin" },
        new[] { "PinUIRenderManager.Prefabs/GreenPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/OrangePin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/SpeechBubble", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/SpeechBubbleGreen", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/ThoughtBubble", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/NoPinBase", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/ProgressPin", "EntityInfoComponent", "pin@0,0,0:ProgressPin" },
        new[] { "PinUIRenderManager.Prefabs/RaisingPin", "EntityInfoComponent", "pin@0,0,0:Pin" },
        new[] { "PinUIRenderManager.Prefabs/TimerPin", "EntityInfoComponent", "pin@0,0,0:AccelerationPin" },
        new[] { "PinUIRenderManager.Prefabs/ColletEventDecoPin", "EntityInfoComponent", "pin@0,0,0:CollectEventDecoPin" },
    };

    public static int Main(string[] args)
    {
        double seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
        if (!LoadScene())
        {
            return 1;
        }
        RunRealTime(elapsed => PlayerLoop.QuitRequested || elapsed >= seconds);
        Console.WriteLine(PlayerLoop.QuitRequested ? "Application.Quit called" : "Ran for " + args[0] + " s");
        PlayerLoop.Shutdown();
        return 0;
    }

    /// <summary>Runs frames in real time (a frame lasts PlayerLoop.FrameDeltaTime) until stop, given the seconds
    /// run so far, holds.</summary>
    public static void RunRealTime(Func<double, bool> stop)
    {
        Stopwatch clock = Stopwatch.StartNew();
        int first = Time.frameCount;
        while (!stop(clock.Elapsed.TotalSeconds))
        {
            PlayerLoop.Step();
            double ahead = PlayerLoop.FrameDeltaTime * (Time.frameCount - first) - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    /// <summary>Sets the script's public object fields left empty: each to the object objectFor gives for it, or
    /// to that object's component of the field's type.</summary>
    private static void SetObjectFields(Component script, Func<FieldInfo, GameObject> objectFor)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.GetValue(script) == null && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))))
        {
            GameObject holder = objectFor(field);
            field.SetValue(script, field.FieldType == typeof(GameObject) ? holder
                : holder.GetComponent(field.FieldType) ?? (field.FieldType.IsAbstract ? null : holder.AddComponent(field.FieldType)));
        }
    }

    /// <summary>Creates the scene's objects and wakes them (Awake, OnEnable), as Unity does when it loads the scene.</summary>
    public static bool LoadScene()
    {
        Assembly game = Assembly.Load("Quatatia");
        Assembly[] assemblies = { game, typeof(GameObject).Assembly, Assembly.Load("Plugins"), typeof(Program).Assembly };
        Type[] all = assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
        Func<string, Type> named = n => all.FirstOrDefault(t => t.FullName == n || t.Name == n);
        Type[][] scripts = Scene.Select(o => o.Skip(1).Select(named).ToArray()).ToArray();
        string missing = string.Join(", ", Scene.SelectMany(o => o.Skip(1)).Concat(Prefabs.SelectMany(o => o.Skip(1)).Select(n => n.Split(':').Last())).Where(n => named(n) == null));
        if (missing.Length > 0)
        {
            Console.Error.WriteLine("The scene's and prefabs' scripts are not in the build: " + missing);
            return false;
        }
        foreach (string[] prefab in Prefabs)
        {
            GameObject root = SceneLoading.CreatePrefab(prefab[0].Split('/', '.').Last());
            foreach (string part in prefab.Skip(1))
            {
                GameObject holder = root;
                string script = part;
                if (part.Contains('@'))
                {
                    string[] child = part.Split('@', ':');
                    float[] at = child[1].Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    holder = SceneLoading.CreatePrefab(child[0]);
                    holder.transform.SetParent(root.transform, false);
                    holder.transform.localPosition = new Vector3(at[0], at[1], at[2]);
                    script = child[2];
                }
                // an action spot's owner is the object it belongs to; the other objects a script names are children
                SetObjectFields(holder.AddComponent(named(script)), field =>
                {
                    if (field.FieldType == typeof(Transform))
                    {
                        return root;
                    }
                    GameObject ui = SceneLoading.CreatePrefab(field.Name);
                    ui.transform.SetParent(holder.transform, false);
                    return ui;
                });
            }
            Resources.Provide(prefab[0], root);
        }
        SceneLoading.Load(create =>
        {
            for (int i = 0; i < Scene.Length; i++)
            {
                string[] path = Scene[i][0].Split('/');
                GameObject go = create(path.Last());
                if (path.Length > 1)
                {
                    go.transform.SetParent(GameObject.Find(path[0]).transform, false);
                }
                foreach (Type script in scripts[i])
                {
                    go.AddComponent(script);
                }
            }
            // the scene's camera, tagged as Unity's new scenes tag it; its rig above the entrance, looking down on
            // the park (what the camera does not see, the game leaves alone: animals off screen stand still)
            GameObject.Find("Main Camera").tag = "MainCamera";
            GameObject.Find("Camera Rig").transform.position = new Vector3(38, 20, 5);
            GameObject.Find("Camera Rig").transform.rotation = Quaternion.Euler(45, 0, 0);
            // Bootstrap's input modules
            GameObject events = GameObject.Find("EventSystem");
            Component bootstrap = GameObject.Find("Bootstrap").GetComponent(scripts[0].Last());
            bootstrap.GetType().GetField("TouchInput").SetValue(bootstrap, events.GetComponent<UnityEngine.EventSystems.TouchInputModule>());
            bootstrap.GetType().GetField("MouseInput").SetValue(bootstrap, events.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>());
            // the serialized fields the scene sets: each UI object a script names (canvases, overlays, the
            // advisor's container) is an object of that name with that component; an overlay image has its own canvas
            foreach (Component script in GameObject.FindObjectsOfType<Component>().Where(c => c.GetType().Assembly == game).ToArray())
            {
                // Unity deserializes a public list or array field as an empty one
                foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => f.GetValue(script) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))))
                {
                    field.SetValue(script, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
                    foreach (GameObject prefab in Resources.LoadAll<GameObject>(script.GetType().Name + "." + field.Name).Where(p => !field.FieldType.IsArray))
                    {
                        Type type = field.FieldType.GetGenericArguments()[0];
                        object pair = Activator.CreateInstance(type);
                        type.GetFields().First(f => f.FieldType == typeof(GameObject)).SetValue(pair, prefab);
                        FieldInfo kind = type.GetFields().First(f => f.FieldType.IsEnum);
                        kind.SetValue(pair, Enum.Parse(kind.FieldType, prefab.name));
                        ((System.Collections.IList)field.GetValue(script)).Add(pair);
                    }
                }
                // a component on the script's own object is that one; a prefab named after the field is that prefab
                SetObjectFields(script, field =>
                {
                    if (field.FieldType != typeof(GameObject) && script.GetComponent(field.FieldType) != null)
                    {
                        return script.gameObject;
                    }
                    GameObject ui = Resources.Load<GameObject>(script.GetType().Name + "." + field.Name) ?? GameObject.Find(field.Name) ?? create(field.Name);
                    if (field.FieldType == typeof(UnityEngine.UI.Image))
                    {
                        ui.AddComponent<Canvas>();
                    }
                    return ui;
                });
            }
        });
        return true;
    }
}
