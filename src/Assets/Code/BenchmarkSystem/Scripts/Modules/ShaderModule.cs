/*
 * Builds a CSV report of every loaded shader when a scene is entered, largest runtime memory
 * first. Run makes one ShaderMeta per shader, then walks all materials and all renderers to count
 * how often each shader is referenced, and records a failure for each shader the current hardware
 * does not support. The CSV is written and closed before the unsupported-shader case is passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Profiling;
using Object = UnityEngine.Object;

namespace Assets.Code.Scripts.Benchmark
{
    class ShaderModule : AbstractBenchmarkTestModule<ShaderTestCase>
    {
        public enum ShaderInfo
        {
            Name,
            UseCount,
            IsSuppoted,
            Size
        }

        /// <summary>
        /// Accumulator for one shader; the two counters start at zero and are only ever incremented
        /// by the material and renderer passes below.
        /// </summary>
        class ShaderMeta
        {
            public UnityEngine.Shader shader;
            public string name;
            public int size;
            public bool isSupported;
            public int usedMaterial;
            public int usedRenderer;
        }

        public override ActivationType Activation
        {
            get { return ActivationType.SceneEnter; }
        }

        public override string Name
        {
            get { return "Shader"; }
        }

        public override IEnumerator Run(ActivationType type)
        {
            var shaderMetas = new List<ShaderMeta>();

            // FindObjectsOfTypeAll also returns loaded assets and hidden objects, not only those
            // referenced by the open scene.
            foreach (var s in UnityEngine.Resources.FindObjectsOfTypeAll<UnityEngine.Shader>())
            {
                // The error shader is left out entirely, so materials that use it are not counted
                // anywhere.
                if(s.name == "Hidden/InternalErrorShader") continue;

                var meta = new ShaderMeta();
                meta.shader = s;
                meta.name = s.name;
                meta.size = Profiler.GetRuntimeMemorySize(s);
                meta.isSupported = s.isSupported;
                if (!s.isSupported)
                {
                    // An unsupported shader is still added to the list, so it appears in the CSV
                    // with IsSuppoted false.
                    AddFail(ShaderTestCase.UnsupportedShader, s.name);
                }

                shaderMetas.Add(meta);
            }

            var materials = UnityEngine.Resources.FindObjectsOfTypeAll<UnityEngine.Material>();
            foreach (var material in materials)
            {
                // The match is by shader reference and is a linear search, so each material costs
                // one scan of the list.
                var meta = shaderMetas.Find(m => m.shader == material.shader);
                if (meta != null)
                {
                    meta.usedMaterial++;
                }
            }

            var renderers = UnityEngine.Resources.FindObjectsOfTypeAll<UnityEngine.Renderer>();
            foreach (var renderer in renderers)
            {
                // Counting is per material slot, so a renderer whose two slots use the same shader
                // adds 2 to that shader's count.
                var materialList = renderer.sharedMaterials;
                foreach(var material in materialList)
                {
                    if(material == null) continue;

                    var meta = shaderMetas.Find(m => m.shader == material.shader);
                    if (meta != null)
                    {
                        meta.usedRenderer++;
                    }
                }
            }


            var writer = GetCsvWriter<ShaderInfo>(depth:-1);
            foreach (var i in shaderMetas.OrderByDescending(m => m.size))
            {
                writer.WriteField(ShaderInfo.Name, i.name);
                writer.WriteField(ShaderInfo.IsSuppoted, i.isSupported);
                writer.WriteField(ShaderInfo.Size, GetMegabyteMemoryString(i.size));
                // The column shows material count then renderer-slot count, e.g. "3 / 5".
                writer.WriteField(ShaderInfo.UseCount, i.usedMaterial + " / " + i.usedRenderer);

                writer.CompleteRecord();
            }

            CloseCsvWriter(writer);

            // This runs only after every AddFail call above, so it sees all unsupported shaders.
            PassIsNotFailed(ShaderTestCase.UnsupportedShader);
            // All of the work happens synchronously on the coroutine's first step.
            yield break;
        }
    }
}
