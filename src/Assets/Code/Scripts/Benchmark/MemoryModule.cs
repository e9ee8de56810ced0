/*
 * Measures memory once per scene entry. After a one-second wait it walks every loaded Unity
 * object, sorted by name, and writes one detail row per object with its category, runtime size and
 * full type name, while summing size and count per category. It then writes a single row to
 * memory.csv with the scene context, Unity's reserved, allocated and unused totals, the Mono
 * figures, the summed object size and one size-and-count cell per category. GetBenchmarkCategory
 * maps each object onto those category columns, and IsType performs its type tests.
 */
namespace Assets.Code.Scripts.Benchmark {
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Profiling;

    public class MemoryModule : AbstractBenchmarkModule {
        private enum MemoryDataType {
            RenderTexture, Texture, AudioManager, Audio, Animation, Mesh, Materials, Shader, AssetBundle, Script, GameObject, Components, ScriptableObject, Other
        }

        /// <summary>
        /// Columns of the per-object detail rows, one row per object found.
        /// </summary>
        private enum MemoryDetails { Name, Type, Size, FullType }

        /// <summary>
        /// Columns of the single summary row. The first seven come from the context and profiler
        /// totals; the rest are per-category cells keyed by GetBenchmarkCategory results.
        /// </summary>
        private enum MemoryOverview { Scene, UnityReserved, UnityAllocated, UnityUnused, MonoUsed, MonoHeap, Assets, Textures, RenderTextures, Meshes, Shader, Audio, Animations, Other }

        public override ActivationType Activation {
            get {
                return ActivationType.SceneEnter;
            }
        }

        public override string Name {
            get {
                return "Memory";
            }
        }

        public override IEnumerator Run(ActivationType type) {
            // The delay runs before any object is sampled, so the scan sees the scene as it stands
            // one second after activation.
            yield return new WaitForSeconds(1f);

            BenchmarkCsvWriter<MemoryOverview> memoryRecorder = GetCsvWriter<MemoryOverview>("memory.csv", 0, false);

            // FindObjectsOfTypeAll also returns loaded assets and objects that are not placed in
            // the scene, so the totals cover those too.
            Object[] objects = Resources.FindObjectsOfTypeAll<Object>();

            // Each object's size is an int, but sizes are summed into long, so the totals can pass
            // the int range without wrapping.
            long totalMemory = 0;
            long totalCount = 0;

            Dictionary<MemoryOverview, long> typedMemory = new Dictionary<MemoryOverview, long>();
            Dictionary<MemoryOverview, long> typedCount = new Dictionary<MemoryOverview, long>();

            BenchmarkCsvWriter<MemoryDetails> detailsRecorder = GetCsvWriter<MemoryDetails>(null, -1, false);

            // Ordering by name only sets the order of the detail rows; the sums do not depend on
            // it.
            foreach (Object obj in objects.OrderBy(o => o.name)) {
                MemoryOverview category = GetBenchmarkCategory(obj);
                int size = Profiler.GetRuntimeMemorySize(obj);

                // The first object of a category seeds both dictionaries and later ones add to
                // them. For example, textures of 1000 and 3000 bytes leave Textures at 4000 bytes
                // with a count of 2.
                if (typedMemory.ContainsKey(category)) {
                    typedMemory[category] += size;
                    typedCount[category]++;
                } else {
                    typedMemory.Add(category, size);
                    typedCount.Add(category, 1);
                }

                totalCount++;
                totalMemory += size;

                detailsRecorder.WriteField(MemoryDetails.Name, obj.name);
                // The Type column holds the summary category, while FullType keeps the exact
                // runtime class.
                detailsRecorder.WriteField(MemoryDetails.Type, category);
                detailsRecorder.WriteField(MemoryDetails.Size, size);
                detailsRecorder.WriteField(MemoryDetails.FullType, obj.GetType().FullName);

                detailsRecorder.CompleteRecord();
            }

            // The detail writer is closed before the summary row is written.
            CloseCsvWriter(detailsRecorder);

            memoryRecorder.WriteField(MemoryOverview.Scene, this._context);
            memoryRecorder.WriteField(MemoryOverview.UnityReserved, GetMegabyteMemoryString(Profiler.GetTotalReservedMemory()));
            memoryRecorder.WriteField(MemoryOverview.UnityAllocated, GetMegabyteMemoryString(Profiler.GetTotalAllocatedMemory()));
            memoryRecorder.WriteField(MemoryOverview.UnityUnused, GetMegabyteMemoryString(Profiler.GetTotalUnusedReservedMemory()));
            memoryRecorder.WriteField(MemoryOverview.MonoUsed, GetMegabyteMemoryString(Profiler.GetMonoUsedSize()));
            memoryRecorder.WriteField(MemoryOverview.MonoHeap, GetMegabyteMemoryString(Profiler.GetMonoHeapSize()));
            // Assets is the sum of GetRuntimeMemorySize over all scanned objects, not a profiler
            // total.
            memoryRecorder.WriteField(MemoryOverview.Assets, GetMegabyteMemoryString(totalMemory));

            // Summary columns are walked in enum order, so the category cells follow the fixed
            // columns in the row.
            MemoryOverview[] types = (MemoryOverview[])System.Enum.GetValues(typeof(MemoryOverview));
            foreach (MemoryOverview overview in types) {
                // These columns were already written above, so only the category columns get a
                // size-and-count cell here.
                switch (overview) {
                case MemoryOverview.Scene:
                case MemoryOverview.UnityReserved:
                case MemoryOverview.UnityAllocated:
                case MemoryOverview.UnityUnused:
                case MemoryOverview.MonoUsed:
                case MemoryOverview.MonoHeap:
                case MemoryOverview.Assets:
                    continue;
                }

                long typeMemory;
                // A category with no objects is written as zero size with count 0 rather than
                // being left empty.
                if (!typedMemory.TryGetValue(overview, out typeMemory)) {
                    typeMemory = 0;
                }

                long typeCount;
                if (!typedCount.TryGetValue(overview, out typeCount)) {
                    typeCount = 0;
                }

                // The cell text is the megabyte string followed by the object count in
                // parentheses.
                memoryRecorder.WriteField(overview, GetMegabyteMemoryString(typeMemory) + " (" + typeCount + ")");
            }

            memoryRecorder.CompleteRecord();
        }

        /// <summary>
        /// Maps an object to a summary column. An object named AudioManager goes to Audio whatever
        /// its type; otherwise the first matching test wins. RenderTexture is tested before Texture
        /// because it derives from Texture and would otherwise land in Textures. Materials,
        /// scripts, asset bundles, game objects, scriptable objects, components and anything
        /// unmatched all go to Other. Only Meshes, RenderTextures, Textures, Audio, Animations,
        /// Shader and Other can be returned.
        /// </summary>
        private MemoryOverview GetBenchmarkCategory(Object obj) {
            if ("AudioManager" == obj.name) {
                return MemoryOverview.Audio;
            }

            if (IsType<Mesh>(obj)) {
                return MemoryOverview.Meshes;
            } else if (IsType<RenderTexture>(obj)) {
                return MemoryOverview.RenderTextures;
            } else if (IsType<Texture>(obj)) {
                return MemoryOverview.Textures;
            } else if (IsType<AudioClip>(obj)) {
                return MemoryOverview.Audio;
            } else if (IsType<AnimationClip>(obj)) {
                return MemoryOverview.Animations;
            } else if (IsType<Material>(obj)) {
                return MemoryOverview.Other;
            } else if (IsType<Shader>(obj)) {
                return MemoryOverview.Shader;
            } else if (IsType<MonoBehaviour>(obj)) {
                return MemoryOverview.Other;
            } else if (IsType<AssetBundle>(obj)) {
                return MemoryOverview.Other;
            } else if (IsType<GameObject>(obj)) {
                return MemoryOverview.Other;
            } else if (IsType<ScriptableObject>(obj)) {
                return MemoryOverview.Other;
            } else if (IsType<Component>(obj)) {
                return MemoryOverview.Other;
            }

            return MemoryOverview.Other;
        }

        /// <summary>
        /// True when obj is a T or a subclass of T.
        /// </summary>
        private bool IsType<T>(Object obj) {
            return obj is T || obj.GetType().IsSubclassOf(typeof(T));
        }
    }
}
