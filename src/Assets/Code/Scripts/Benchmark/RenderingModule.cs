/*
 * Measures rendering in two phases that share _recordedFps. On each Shot activation it counts
 * frames over three seconds to get an FPS value, tests it against a 30 FPS threshold and stores
 * it. It then writes one row comparing visible renderers with all active renderers. On SceneExit
 * it averages the stored values, tests that average, clears the list, and writes one rendering.csv
 * row with light, renderer, material, mesh and submesh counts. Shots count toward the average only
 * if they run before that scene exit.
 */
namespace Assets.Code.Scripts.Benchmark {
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class RenderingModule : AbstractBenchmarkTestModule<RenderingTests> {
        /// <summary>
        /// Columns of the per-scene summary row written on SceneExit.
        /// </summary>
        private enum RenderingOverview {
            Scene, Fps,
            Lights, Baked, NoShadows, HardShadows, SoftShadows,
            Renderers, Batched, Animated, Shadowcasters, Shadowrecievers, Materials, Meshes, Submeshes
        }

        /// <summary>
        /// Columns of the per-shot row; counts are written as the visible count plus its share of
        /// the total.
        /// </summary>
        private enum ShotPerformance {
            Fps, Renderers, Batched, Animated, Shadowcaster, Shadowrecievers, Materials
        }

        private const double FPS_DURATION = 3.0f;
        private const double LOW_FPS_THRESHOLD = 30.0f;

        /// <summary>
        /// FPS values from the shots taken since the last SceneExit; emptied each time the summary
        /// is written.
        /// </summary>
        private List<double> _recordedFps = new List<double>();

        public override ActivationType Activation {
            get {
                // The flags are combined, so Run is invoked both for shots and on scene exit, and
                // it branches on type.
                return ActivationType.Shot | ActivationType.SceneExit;
            }
        }

        public override string Name {
            get {
                return "Rendering";
            }
        }

        public override IEnumerator Run(ActivationType type) {
            yield return new WaitForSeconds(1);

            if (type == ActivationType.SceneExit) {
                var csvWriter = GetCsvWriter<RenderingOverview>("rendering.csv", 0, false);
                csvWriter.WriteField(RenderingOverview.Scene, this._context);

                double fpsSum = 0;
                _recordedFps.ForEach(fps => fpsSum += fps);
                // With no recorded shots the average is 0, which is below the threshold, so
                // LowSceneFps is reported as failed.
                double fpsAverage = _recordedFps.Count == 0 ? 0 : fpsSum / _recordedFps.Count;
                csvWriter.WriteField(RenderingOverview.Fps, fpsAverage.ToString("0.00"));

                if (fpsAverage < LOW_FPS_THRESHOLD) {
                    AddFail(RenderingTests.LowSceneFps, string.Format("Low average Scene FPS of {0:0.00}", fpsAverage), null);
                } else {
                    PassIsNotFailed(RenderingTests.LowSceneFps);
                }
                // Cleared here so the next scene's average starts from its own shots only.
                _recordedFps.Clear();
                
                List<Light> lights = new List<Light>(Object.FindObjectsOfType<Light>());
                // Keeps only lights whose component is enabled on an active object; Baked then
                // counts those marked alreadyLightmapped.
                lights = lights.Where(l => l.isActiveAndEnabled).ToList();
                csvWriter.WriteField(RenderingOverview.Lights, lights.Count);
                csvWriter.WriteField(RenderingOverview.Baked, lights.Count(l => l.alreadyLightmapped));
                csvWriter.WriteField(RenderingOverview.NoShadows, lights.Count(l => l.shadows == LightShadows.None));
                csvWriter.WriteField(RenderingOverview.HardShadows, lights.Count(l => l.shadows == LightShadows.Hard));
                csvWriter.WriteField(RenderingOverview.SoftShadows, lights.Count(l => l.shadows == LightShadows.Soft));

                // FindObjectsOfType does not return renderers on inactive GameObjects, so those
                // are not counted.
                List<Renderer> renderers = new List<Renderer>(Object.FindObjectsOfType<Renderer>());
                csvWriter.WriteField(RenderingOverview.Renderers, renderers.Count);
                csvWriter.WriteField(RenderingOverview.Animated, renderers.Count(r => r is SkinnedMeshRenderer));
                csvWriter.WriteField(RenderingOverview.Batched, renderers.Count(r => r.isPartOfStaticBatch));
                csvWriter.WriteField(RenderingOverview.Shadowcasters, renderers.Count(r => r.shadowCastingMode != ShadowCastingMode.Off));
                csvWriter.WriteField(RenderingOverview.Shadowrecievers, renderers.Count(r => r.receiveShadows));
                csvWriter.WriteField(RenderingOverview.Materials, CountMaterials(renderers));
                csvWriter.WriteField(RenderingOverview.Meshes, CountMeshes(renderers));
                csvWriter.WriteField(RenderingOverview.Submeshes, CountSubMeshes(renderers));

                csvWriter.CompleteRecord();
            } else if (type == ActivationType.Shot) {
                // FPS
                Stopwatch sw = new Stopwatch();
                sw.Start();

                double frameCount = 0;

                // Counts frames by yielding once per frame until three seconds of wall-clock time
                // have passed on the Stopwatch.
                while (sw.ElapsedMilliseconds < FPS_DURATION * 1000) {
                    frameCount++;
                    yield return null;
                }

                // For example, 75 frames in 3 s gives 25 FPS, which is below 30, so LowShotFps is
                // reported as failed along with the shot context.
                double fps = frameCount / FPS_DURATION;
                if (fps < LOW_FPS_THRESHOLD) {
                    AddFail(RenderingTests.LowShotFps, string.Format("Low FPS at {0} of {1:0.00}", this._context, fps), null);
                } else {
                    PassIsNotFailed(RenderingTests.LowShotFps);
                }

                // Stored for the scene average that is computed at SceneExit.
                this._recordedFps.Add(fps);

                var csvWriter = GetCsvWriter<ShotPerformance>(null, -1, false);

                csvWriter.WriteField(ShotPerformance.Fps, fps.ToString("0.00"));

                List<Renderer> renderers = new List<Renderer>(Object.FindObjectsOfType<Renderer>());
                // isVisible is true when the renderer is rendered by any camera, including
                // rendering for shadows.
                List<Renderer> visible = renderers.Where(r => r.isVisible).ToList();
                csvWriter.WriteField(ShotPerformance.Renderers, GetRelativeCount(visible, renderers, r => true));
                csvWriter.WriteField(ShotPerformance.Batched, GetRelativeCount(visible, renderers, r => r.isPartOfStaticBatch));
                csvWriter.WriteField(ShotPerformance.Animated, GetRelativeCount(visible, renderers, r => r is SkinnedMeshRenderer));
                csvWriter.WriteField(ShotPerformance.Shadowcaster, GetRelativeCount(visible, renderers, r => r.shadowCastingMode != ShadowCastingMode.Off));
                csvWriter.WriteField(ShotPerformance.Shadowrecievers, GetRelativeCount(visible, renderers, r => r.receiveShadows));

                // Compares the distinct materials on visible renderers with the distinct materials
                // across all renderers.
                csvWriter.WriteField(ShotPerformance.Materials, GetRelativeString(CountMaterials(visible), CountMaterials(renderers)));

                csvWriter.CompleteRecord();

                CloseCsvWriter(csvWriter);
            }
        }

        /// <summary>
        /// Applies the same selector to both lists, so each figure is the visible subset of that
        /// kind of renderer.
        /// </summary>
        private string GetRelativeCount(List<Renderer> visible, List<Renderer> total, System.Func<Renderer, bool> selector) {
            float visibleCount = visible.Count(selector);
            float totalCount = total.Count(selector);
            return GetRelativeString(visibleCount, totalCount);
        }

        /// <summary>
        /// Formats a count and its share of max; for example, 40 of 160 gives "40 (25.00 %)". A max
        /// of 0 is shown as 100 % instead of dividing by zero.
        /// </summary>
        private string GetRelativeString(float value, float max) {
            if (max != 0) {
                return string.Format("{0:0} ({1:0.00} %)", value, 100.0f * (value / max));
            }

            return string.Format("{0:0} ({1:0.00} %)", value, 100.0f);
        }

        /// <summary>
        /// Counts distinct shared materials, so a material used by several renderers or in several
        /// slots counts once.
        /// </summary>
        private static int CountMaterials(List<Renderer> renderers) {
            int count = 0;
            HashSet<Material> foundOnes = new HashSet<Material>();

            foreach (var renderer in renderers) {
                foreach (var material in renderer.sharedMaterials) {
                    if (foundOnes.Contains(material)) {
                        continue;
                    }

                    count++;
                    foundOnes.Add(material);
                }
            }

            return count;
        }

        /// <summary>
        /// Counts distinct non-null meshes. Skinned renderers use their sharedMesh, other renderers
        /// use the MeshFilter components on the same GameObject, and a mesh reached twice counts
        /// once.
        /// </summary>
        private static int CountMeshes(List<Renderer> renderers) {
            int count = 0;
            HashSet<Mesh> foundOnes = new HashSet<Mesh>();

            foreach (var renderer in renderers) {
                if (renderer is SkinnedMeshRenderer) {
                    Mesh mesh = (renderer as SkinnedMeshRenderer).sharedMesh;

                    if (mesh == null || foundOnes.Contains(mesh)) {
                        continue;
                    }

                    foundOnes.Add(mesh);
                    count++;
                } else {
                    foreach (var meshFilter in renderer.GetComponents<MeshFilter>()) {
                        if (meshFilter.sharedMesh == null || foundOnes.Contains(meshFilter.sharedMesh)) {
                            continue;
                        }

                        foundOnes.Add(meshFilter.sharedMesh);
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Sums subMeshCount once per distinct mesh, found the same way as in CountMeshes. For
        /// example, two renderers sharing a mesh with 3 submeshes add 3, not 6.
        /// </summary>
        private static int CountSubMeshes(List<Renderer> renderers) {
            int count = 0;
            HashSet<Mesh> foundOnes = new HashSet<Mesh>();

            foreach (var renderer in renderers) {
                if (renderer is SkinnedMeshRenderer) {
                    Mesh mesh = (renderer as SkinnedMeshRenderer).sharedMesh;

                    if (mesh == null || foundOnes.Contains(mesh)) {
                        continue;
                    }

                    foundOnes.Add(mesh);
                    count += mesh.subMeshCount;
                } else {
                    foreach (var meshFilter in renderer.GetComponents<MeshFilter>()) {
                        if (meshFilter.sharedMesh == null || foundOnes.Contains(meshFilter.sharedMesh)) {
                            continue;
                        }

                        foundOnes.Add(meshFilter.sharedMesh);
                        count += meshFilter.sharedMesh.subMeshCount;
                    }
                }
            }

            return count;
        }
    }
}
