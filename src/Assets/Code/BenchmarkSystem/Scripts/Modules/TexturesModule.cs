/*
 * Builds a CSV report of every loaded texture when a scene is entered, listed by runtime memory
 * size with the largest first. Run gathers one TextureMeta per texture, holding its name, pixel
 * size, memory size, and a type plus format for the three texture kinds it knows. It then writes
 * one row per texture and closes the writer. The method does not record any pass or fail result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Profiling;

namespace Assets.Code.Scripts.Benchmark
{
    public class TexturesModule : AbstractBenchmarkModule
    {
        public enum TextureInfo
        {
            Name,
            Type,
            Extends,
            Size
        }

        /// <summary>
        /// format stays null for texture kinds other than the three handled below, which changes
        /// how the Type column is formatted.
        /// </summary>
        class TextureMeta
        {
            public string name;
            public string type;
            public int width, height;
            public int size;
            public string format;
        }

        public override ActivationType Activation
        {
            get { return ActivationType.SceneEnter; }
        }

        public override string Name
        {
            get { return "Textures"; }
        }

        public override IEnumerator Run(ActivationType type)
        {
            var list = new List<TextureMeta>();
            var textures = Resources.FindObjectsOfTypeAll<Texture>();

            foreach (var t in textures)
            {
                var meta = new TextureMeta();
                meta.name = t.name;
                meta.width = t.width;
                meta.height = t.height;
                // The size is in bytes and serves both as the sort key and as the source of the
                // Size column.
                meta.size = Profiler.GetRuntimeMemorySize(t);

                // Each branch casts to its concrete type because format is not exposed on the
                // Texture base class.
                if (t is Texture2D)
                {
                    meta.type = "Texture2D";
                    meta.format = (t as Texture2D).format.ToString();
                }
                else if (t is Texture3D)
                {
                    meta.type = "Texture3D";
                    meta.format = (t as Texture3D).format.ToString();
                }
                else if (t is RenderTexture)
                {
                    meta.type = "RenderTexture";
                    meta.format = (t as RenderTexture).format.ToString();
                }
                else
                {
                    // Any other texture subclass is reported by its runtime class name and gets no
                    // format.
                    meta.type = t.GetType().Name;
                }

                list.Add(meta);
            }

            var writer = GetCsvWriter<TextureInfo>(depth:-1);
            foreach (var i in list.OrderByDescending(m => m.size))
            {
                writer.WriteField(TextureInfo.Name, i.name);
                // A null or empty format drops the parentheses, so a row reads "Texture2D(RGBA32)"
                // with a format and just the class name without one.
                writer.WriteField(TextureInfo.Type, i.type + (string.IsNullOrEmpty(i.format) ? string.Empty : "(" + i.format + ")"));
                // The extent column is width then height, e.g. "512 x 256".
                writer.WriteField(TextureInfo.Extends, i.width + " x " + i.height);
                writer.WriteField(TextureInfo.Size, GetMegabyteMemoryString(i.size));

                writer.CompleteRecord();
            }

            CloseCsvWriter(writer);

            yield break;
        }
    }
}
