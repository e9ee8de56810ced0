/*
 * Lists every loaded mesh once per scene entry with its runtime size, vertex count and read
 * access. It counts how many MeshFilter and SkinnedMeshRenderer components reference each mesh
 * through sharedMesh, then writes one CSV row per mesh, largest first. MeshMeta holds each mesh's
 * figures between the collection passes and the write pass.
 */
namespace Assets.Code.Scripts.Benchmark {
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Profiling;

    internal class MeshesModule : AbstractBenchmarkModule {
        public enum MeshInfo { Name, UseCount, VertexCount, Locked, Size }

        public override ActivationType Activation {
            get {
                return ActivationType.SceneEnter;
            }
        }

        public override string Name {
            get {
                return "Meshes";
            }
        }

        public override IEnumerator Run(ActivationType type) {
            List<MeshMeta> meshMetas = new List<MeshMeta>();

            foreach (Mesh mesh in Resources.FindObjectsOfTypeAll<Mesh>()) {
                MeshMeta meta = new MeshMeta();
                
                meta.mesh = mesh;
                meta.name = mesh.name;
                meta.size = Profiler.GetRuntimeMemorySize(mesh);
                meta.vertextCount = mesh.vertexCount;
                meta.readable = mesh.isReadable;

                meshMetas.Add(meta);
            }

            foreach (var filter in Resources.FindObjectsOfTypeAll<MeshFilter>()) {
                // Find is a linear search, so each filter scans all collected meshes; a filter
                // whose mesh was not collected is ignored.
                MeshMeta meta = meshMetas.Find(m => m.mesh == filter.sharedMesh);
                if (meta != null) {
                    meta.useCount++;
                }
            }

            foreach (var smr in Resources.FindObjectsOfTypeAll<SkinnedMeshRenderer>()) {
                MeshMeta meta = meshMetas.Find(m => m.mesh == smr.sharedMesh);
                if (meta != null) {
                    meta.useCount++;
                    // The bone count is overwritten by each skinned renderer sharing this mesh, so
                    // it holds the value from the last one found.
                    meta.bones = smr.bones.Length;
                }
            }

            BenchmarkCsvWriter<MeshInfo> csvWriter = GetCsvWriter<MeshInfo>(null, -1, true);

            foreach (var meta in meshMetas.OrderByDescending(m => m.size)) {
                csvWriter.WriteField(MeshInfo.Name, meta.name);
                csvWriter.WriteField(MeshInfo.Size, GetMegabyteMemoryString(meta.size));
                csvWriter.WriteField(MeshInfo.UseCount, meta.useCount);
                // Bones are appended only for skinned meshes. For example, 1200 vertices and 30
                // bones give 1200(30).
                csvWriter.WriteField(MeshInfo.VertexCount, meta.vertextCount + (meta.bones > 0? "(" + meta.bones + ")" : string.Empty));
                // Locked is the inverse of isReadable.
                csvWriter.WriteField(MeshInfo.Locked, !meta.readable);

                csvWriter.CompleteRecord();
            }

            CloseCsvWriter(csvWriter);
            yield break;
        }

        private class MeshMeta {
            public Mesh mesh;
            public string name;
            public int size;
            public int vertextCount;
            public int useCount;
            public int bones;
            public bool readable;
        }
    }
}
