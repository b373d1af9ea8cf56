/*
 * Counts every loaded Unity object by category. It either shows the counts on screen or writes a
 * report of memory sizes to a log file. RefreshData counts objects only, and keeps the previous
 * sample in OldTypeCount so the on-screen text can show how much each category changed between two
 * samples. DumpData also measures each object with the Profiler and writes totals, percentages and
 * a per-object listing with the largest objects first. Both methods rebuild the shared TypeCount,
 * Scene and Total, so a dump taken between two samples makes the next sample's changes relative to
 * the dump's counts. PrintScrollViewContent draws the results and starts either method through its
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GalsaNia.Code.Scripts.DebugView;
using UnityEngine.Profiling;

namespace GalsaNia.BW.Game.Unity
{
    public class MemoryData : AbstractDebugMode
    {
        public MemoryData()
        {
            OldTypeCount = new SortedDictionary<MemoryDataType, int>();
            TypeCount = new SortedDictionary<MemoryDataType, int>();
            TypeMemory = new SortedDictionary<MemoryDataType, long>();
        }

        public string Scene { get; set; }

        public int Total { get; set; }

        public long TotalMem { get; set; }

        /// <summary>
        /// Counts from the previous RefreshData call. RefreshData replaces this by reference rather
        /// than copying it, so it holds the dictionary that TypeCount pointed to before.
        /// </summary>
        public SortedDictionary<MemoryDataType, int> OldTypeCount { get; set; }

        public SortedDictionary<MemoryDataType, int> TypeCount { get; set; }

        /// <summary>
        /// Filled only by DumpData, with per-category sums of Profiler sizes in bytes.
        /// </summary>
        public SortedDictionary<MemoryDataType, long> TypeMemory { get; set; }

        /// <summary>
        /// Text that RefreshData builds and PrintScrollViewContent shows; DumpData leaves it
        /// unchanged.
        /// </summary>
        private string dataString = string.Empty;

        public override string Description
        {
            get { return "Print memorydump and see allocated memory"; }
        }

        public override string Name
        {
            get { return "MemoryData"; }
        }

        public override int Priority
        {
            get { return 0; }
        }


        /// <summary>
        /// Leaves OldTypeCount and dataString as they are. Because TypeCount is emptied, the next
        /// RefreshData has nothing to compare against and shows no changes.
        /// </summary>
        public void Clear()
        {
            Scene = string.Empty;
            Total = 0;
            TotalMem = 0;
            TypeCount.Clear();
            TypeMemory.Clear();
        }

        public void RefreshData(string sceneName)
        {
            Debug.Log("refresh!");
            Scene = sceneName;


            // FindObjectsOfTypeAll also returns loaded assets and inactive or hidden objects, not
            // only objects in the scene.
            UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

            Total = objects.Length;


            // The current dictionary becomes the baseline and a fresh one is allocated; clearing
            // TypeCount in place would also wipe the baseline. On the first call the baseline is
            // empty, so no changes are shown.
            OldTypeCount = TypeCount;
            TypeCount = new SortedDictionary<MemoryDataType, int>();

            foreach (var obj in objects)
            {
                MemoryDataType type = GetType(obj);
                if (!TypeCount.ContainsKey(type))
                {
                    TypeCount.Add(type, 0);
                }
                TypeCount[type]++;
            }

            dataString = string.Empty;

            foreach (var item in TypeCount)
            {
                // Each line is the count padded to four digits, a tab and the category, e.g. 37
                // meshes give "0037\tMesh". The change is appended only when the category existed
                // last time and its count differs, e.g. 40 before gives "\t-3". Categories that
                // have disappeared are not listed.
                dataString += item.Value.ToString("0000") + "\t" + item.Key.ToString();
                if (OldTypeCount.ContainsKey(item.Key) && item.Value - OldTypeCount[item.Key] != 0)
                {
                    dataString += "\t" + (item.Value - OldTypeCount[item.Key]);
                }
                dataString += "\n";
            }
        }

        public void DumpData(string sceneName)
        {
            Scene = sceneName;


            // TypeCount and TypeMemory are cleared and refilled together so they always have the
            // same keys; the summary loop indexes TypeCount with TypeMemory's keys and relies on
            // this.
            TypeCount.Clear();
            TypeMemory.Clear();
            var items = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

            SortedDictionary<MemoryDataType, List<MemoryDataSet>> objInfos = new SortedDictionary<MemoryDataType, List<MemoryDataSet>>();

            Total = 0;
            TotalMem = 0;

            foreach (var unityObj in items)
            {
                MemoryDataSet set = new MemoryDataSet();
                set.Type = GetType(unityObj);
                set.Name = unityObj.name;
                set.Id = unityObj.GetInstanceID();
                set.TypeName = unityObj.GetType().FullName;
                set.Size = Profiler.GetRuntimeMemorySize(unityObj);
                if (!objInfos.ContainsKey(set.Type))
                {
                    objInfos.Add(set.Type, new List<MemoryDataSet>());
                    // The first object of a category creates its key in all three collections at
                    // once.
                    TypeMemory.Add(set.Type, 0);
                    TypeCount.Add(set.Type, 0);
                }
                objInfos[set.Type].Add(set);
                TypeMemory[set.Type] = TypeMemory[set.Type] + set.Size;
                TypeCount[set.Type]++;
                Total++;
                TotalMem += set.Size;
            }


            using (StreamWriter writer = File.CreateText(GetFilename(sceneName)))
            {
                writer.WriteLine(sceneName);
                writer.WriteLine("--");
                writer.WriteLine();

                // The summary line is total size, object count and "Total". Each category line
                // after it is the category's size, its share of TotalMem, its count and its name.
                writer.WriteLine(GetMemString(TotalMem) + "\t" + Total + "\t Total");

                foreach (var item in TypeMemory)
                {
                    writer.WriteLine(GetMemString(item.Value) + "\t" + GetPercentString(item.Value, TotalMem) + "\t" + TypeCount[item.Key] + "\t" + item.Key);
                }

                writer.WriteLine();
                // These Mono heap figures cover the whole managed heap, not the objects listed
                // above.
                writer.WriteLine("MonoUsedSize:\t" + GetMemString(Profiler.GetMonoUsedSize()));
                writer.WriteLine("MonoHeapSize:\t" + GetMemString(Profiler.GetMonoHeapSize()));
                writer.WriteLine();
                foreach (var item in objInfos)
                {
                    writer.WriteLine("#### " + item.Key.ToString() + " ####");
                    // Sorting uses MemoryDataSet.CompareTo, so the largest objects come first.
                    item.Value.Sort();
                    // Percentages in each section are relative to that category's total, not to
                    // TotalMem.
                    long totalSize = TypeMemory[item.Key];

                    foreach (var x in item.Value)
                    {
                        writer.WriteLine(GetMemString(x.Size) + "\t" + GetPercentString(x.Size, totalSize) + "\t" + x.TypeName + "\t" + (string.IsNullOrEmpty(x.Name) ? "-" : x.Name));
                    }
                    writer.WriteLine();
                }
                writer.Close();

                Debug.Log("Dump created!");
            }
        }

        /// <summary>
        /// Returns the first category that matches, so the order of the checks matters. Any object
        /// named "AudioManager" is counted as AudioManager whatever its type. RenderTexture is
        /// tested before Texture because it derives from Texture and would otherwise be counted as
        /// Texture. MonoBehaviour is tested before the general Component fallback for the same
        /// reason.
        /// </summary>
        private MemoryDataType GetType(UnityEngine.Object obj)
        {
            if (obj.name == "AudioManager")
            {
                return MemoryDataType.AudioManager;
            }
            else
            {
                if (IsType<Mesh>(obj))
                {
                    return MemoryDataType.Mesh;
                }
                else if (IsType<RenderTexture>(obj))
                {
                    return MemoryDataType.RenderTexture;
                }
                else if (IsType<Texture>(obj))
                {
                    return MemoryDataType.Texture;
                }
                else if (IsType<AudioClip>(obj))
                {
                    return MemoryDataType.Audio;
                }
                else if (IsType<AnimationClip>(obj))
                {
                    return MemoryDataType.Animation;
                }
                else if (IsType<Material>(obj))
                {
                    return MemoryDataType.Materials;
                }
                else if (IsType<Shader>(obj))
                {
                    return MemoryDataType.Shader;
                }
                else if (IsType<MonoBehaviour>(obj))
                {
                    return MemoryDataType.Script;
                }
                else if (IsType<AssetBundle>(obj))
                {
                    return MemoryDataType.AssetBundle;
                }
                else if (IsType<GameObject>(obj))
                {
                    return MemoryDataType.GameObject;
                }
                else if (IsType<ScriptableObject>(obj))
                {
                    return MemoryDataType.ScriptableObject;
                }
                else
                {
                    if (IsType<Component>(obj))
                    {
                        return MemoryDataType.Components;
                    }
                    return MemoryDataType.Other;
                }
            }
        }

        /// <summary>
        /// True when obj is a T or derives from T.
        /// </summary>
        private bool IsType<T>(UnityEngine.Object obj)
        {
            return obj is T || obj.GetType().IsSubclassOf(typeof(T));
        }

        public override void PrintStaticContent()
        {
        }

        /// <summary>
        /// Both buttons pass "default" as the scene name, so that is the name shown and used in
        /// dump file names.
        /// </summary>
        public override void PrintScrollViewContent()
        {
            GUILayout.Label("Scene: " + Scene, DebugView.LABEL_STYLE);
            GUILayout.Label("Total: " + Total, DebugView.LABEL_STYLE);
            GUILayout.Label(dataString, DebugView.LABEL_STYLE);

            if (GUILayout.Button("Sample", DebugView.BUTTON_STYLE))
            {
                RefreshData("default");
            }

            if (GUILayout.Button("Dump", DebugView.BUTTON_STYLE))
            {
                DumpData("default");
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the category has no entry, as
        /// happens before any DumpData call.
        /// </summary>
        public string GetMemString(MemoryDataType type)
        {
            return GetMemString(TypeMemory[type]);
        }

        internal string GetPercentString(MemoryDataType type)
        {
            return GetPercentString(TypeMemory[type], TotalMem);
        }

        /// <summary>
        /// Below 1024 the value is shown in bytes, below 1048576 in kb with three decimals, and
        /// otherwise in mb; e.g. 1536 gives "1.500 kb" and 3145728 gives "3.000 mb".
        /// </summary>
        private string GetMemString(long value)
        {
            if (value < 1024)
            {
                return value + " b";
            }
            if (value < 1048576)
            {
                double result = value / 1024.0;
                return result.ToString(".000") + " kb";
            }
            return (value / (double)1048576).ToString(".000") + " mb";
        }

        /// <summary>
        /// Gives two decimals, e.g. 256 of 1024 gives "25.00%".
        /// </summary>
        private string GetPercentString(double value, double max)
        {
            return ((value / max) * 100.0f).ToString("0.00") + "%";
        }

        /// <summary>
        /// Builds a name from year, month, day, hour, minute and second joined by dashes. On
        /// platforms other than Xbox 360 a non-empty scene name is appended after a space with
        /// "scenes_" removed, e.g. "scenes_park" adds " park". The name ends in ".log" and sits
        /// inside GetDumpPath().
        /// </summary>
        private string GetFilename(string scene)
        {
            DateTime time = System.DateTime.Now;
            string result = time.Year.ToString("00") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + "-" + time.Hour.ToString("00") + "-" + time.Minute.ToString("00") + "-" + time.Second.ToString("00");
            if (!string.IsNullOrEmpty(scene) && Application.platform != RuntimePlatform.XBOX360)
            {
                result = result + " " + scene.Replace("scenes_", System.String.Empty);
            }
            result += ".log";
            return Path.Combine(GetDumpPath(), result);
        }

        /// <summary>
        /// Only the default desktop branch creates its folder when it is missing: a fixed two-level
        /// subfolder of the user's Personal folder. The console and mobile branches return existing
        /// application paths as they are.
        /// </summary>
        public static string GetDumpPath()
        {
            string result = System.String.Empty;
            if (Application.platform == RuntimePlatform.XBOX360)
            {
                result = Application.dataPath;
            }
            else if (Application.platform == RuntimePlatform.PS3)
            {
                result = Application.dataPath;
                result = Path.Combine(result, "..");
                result = Path.Combine(result, "..");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                result = Application.persistentDataPath;
            }
            else
            {
                result = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                result = Path.Combine(result, "STEIN");
                result = Path.Combine(result, "memdump");
                if (!Directory.Exists(result))
                {
                    Directory.CreateDirectory(result);
                }
            }

            return result;
        }

        /// <summary>
        /// TotalMem is set only by DumpData, so this reads 0 b until a dump has been taken.
        /// </summary>
        internal string GetTotalMemString()
        {
            return GetMemString(TotalMem);
        }
    }

    /// <summary>
    /// Per-object record built by DumpData. It sorts by descending Size, then by Name in reverse
    /// order; anything that is not a MemoryDataSet is ordered by comparing hash codes.
    /// </summary>
    class MemoryDataSet : IComparable
    {
        public MemoryDataSet()
        {
        }

        public MemoryDataType Type { get; set; }

        public string Name { get; set; }

        public string TypeName { get; set; }

        public int Id { get; set; }

        public int Size { get; set; }

        public int CompareTo(object obj)
        {
            MemoryDataSet compareToSet = obj as MemoryDataSet;
            if (compareToSet != null)
            {
                int result;
                // The arguments are reversed (other against this) so that larger sizes sort first.
                result = compareToSet.Size.CompareTo(Size);
                if (result == 0)
                {
                    result = compareToSet.Name.CompareTo(Name);
                }
                return result;
            }
            else
            {
                return obj.GetHashCode().CompareTo(GetHashCode());
            }
        }
    }
}
