/*
 * Counts MonoBehaviour instances per script type once per scene entry, tracking how many of each
 * are enabled, and writes one CSV row per type, most used first.
 */
namespace Assets.Code.Scripts.Benchmark {
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ScriptsModule : AbstractBenchmarkModule {
        public enum ScriptInfo { Name, TotalCount, EnabledCount }

        public override ActivationType Activation {
            get {
                return ActivationType.SceneEnter;
            }
        }

        public override string Name {
            get {
                return "Scripts";
            }
        }

        public override IEnumerator Run(ActivationType type) {
            List<ScriptMeta> scriptMetas = new List<ScriptMeta>();

            // FindObjectsOfType leaves out objects on inactive GameObjects.
            foreach (var monoBehaviour in Object.FindObjectsOfType<MonoBehaviour>()) {
                string name = monoBehaviour.GetType().FullName;
                // Groups by full type name, so same-named classes in different namespaces stay
                // separate; Find is a linear scan over the types seen so far.
                ScriptMeta meta = scriptMetas.Find(m => m.name == name);

                if (meta != null) {
                    meta.useCount++;

                    if (monoBehaviour.enabled) {
                        meta.enabledCount++;
                    }
                } else {
                    // The first instance of a type starts its counts; enabledCount stays 0 when
                    // that instance is disabled.
                    meta = new ScriptMeta();
                    meta.name = name;
                    meta.useCount = 1;

                    if (monoBehaviour.enabled) {
                        meta.enabledCount = 1;
                    }

                    scriptMetas.Add(meta);
                }
            }

            BenchmarkCsvWriter<ScriptInfo> csvWriter = GetCsvWriter<ScriptInfo>(null, -1, true);

            // Sorted by total count so the most used scripts come first.
            foreach (var meta in scriptMetas.OrderByDescending(m => m.useCount)) {
                csvWriter.WriteField(ScriptInfo.Name, meta.name);
                csvWriter.WriteField(ScriptInfo.TotalCount, meta.useCount);
                csvWriter.WriteField(ScriptInfo.EnabledCount, meta.enabledCount);

                csvWriter.CompleteRecord();
            }

            CloseCsvWriter(csvWriter);
            yield break;
        }

        private class ScriptMeta {
            public string name;
            public int useCount;
            public int enabledCount;
        }
    }
}
