/*
 * Saves a numbered PNG screenshot for each Shot activation after a one-second wait and registers
 * the file with the benchmark writer.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace Assets.Code.Scripts.Benchmark {
    using System.Collections;
    using System.IO;
    using UnityEngine;

    public class ScreenshotModule : AbstractBenchmarkModule {
        /// <summary>
        /// Shot counter for this instance; the first shot is saved as 1.png, the next as 2.png, and
        /// so on.
        /// </summary>
        private int count = 0;

        public override ActivationType Activation {
            get {
                return ActivationType.Shot;
            }
        }

        public override string Name {
            get {
                return "Screenshot";
            }
        }

        public override IEnumerator Run(ActivationType type) {
            yield return new WaitForSeconds(1);

            this.count++;
            string filename = count + ".png";
            CaptureScreenshot(Path.Combine(_targetFolder, filename));
            this._writer.AddFile("screenshot", filename, -1, false);
        }

        private void CaptureScreenshot(string filename) {
            Debug.Log("capture screenshot '" + filename + "' ...");
            byte[] screenshotData = ScreenshotUtil.CaptureScreenshot(1f);
            // WriteAllBytes creates the file at the full path, or overwrites it if it already
            // exists.
            File.WriteAllBytes(filename, screenshotData);
            Debug.Log("... screenshot done!");
        }
    }
}
