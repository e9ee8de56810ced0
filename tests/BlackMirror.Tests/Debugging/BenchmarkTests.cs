/*
 * Starts the debug game with two files in its data folder. One is a run_benchmark file naming a
 * fresh temp target folder. The other is a benchmark settings file that ignores loc_cellar. The
 * test waits for the benchmark's done file, then checks the contents index, the system specs CSV
 * and the log lines for each location. Dispose stops the game and then deletes the target folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Debugging
{
    public class BenchmarkTests : IDisposable
    {
        // Two locations, one of them ignored by the benchmark settings, and a light; no scene of theirs is there.
        private const string Assets = @"
<asset id=""loc_hall""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
<asset id=""loc_cellar""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
<asset id=""lgt_day""><component type=""ContextProvider""/><property name=""Layer"">light</property><property name=""AdditionalResourcePostfix"">day</property></asset>";

        /// <summary>
        /// A GUID in "N" format is 32 hex digits with no dashes, so each test instance writes to
        /// its own folder under the temp path.
        /// </summary>
        private readonly string _target = Path.Combine(Path.GetTempPath(), "bm-benchmark-" + Guid.NewGuid().ToString("N"));
        private readonly DebugGame _game;

        public BenchmarkTests()
        {
            // DebugGame calls this callback on the copied data folder before it builds the Gui, so
            // both files are there when the game starts.
            _game = new DebugGame(Assets, data =>
            {
                // the launch file as a shell's echo writes it, with a line break
                File.WriteAllText(Path.Combine(data, "run_benchmark"), _target + "\n");
                File.WriteAllText(Path.Combine(data, "BlackMirror_Data", "Resources", "Benchmark", "settings.asset"),
                    "{ \"m_Script\": \"Assets.Code.Scripts.Benchmark.BenchmarkSettings\", \"IgnoredContextIds\": [\"loc_cellar\"] }");
            });
        }

        public void Dispose()
        {
            _game.Dispose();
            Directory.Delete(_target, true);
        }

        [Fact]
        public void RunBenchmarkFileRunsTheBenchmarkIntoTheTargetFolderOnceTheGameRootIsInitialized()
        {
            // This is real time, not game time, so the one-second check below measures actual
            // seconds across the frames the wait runs.
            var started = Time.realtimeSinceStartup;
            // Frames.Until fails after 10 seconds of real time if the benchmark never writes
            // benchmark_done.
            Frames.Until(() => File.Exists(Path.Combine(_target, "benchmark_done")));

            var contents = XDocument.Load(Path.Combine(_target, "contents.xml")).Root;
            var specs = File.ReadAllLines(Path.Combine(_target, "main+SystemSpecs.csv"));
            // contents.xml must hold exactly one element, a content entry whose filename is the
            // specs CSV.
            Assert.Equal("content", contents.Elements().Single().Name.LocalName);
            Assert.Equal("main+SystemSpecs.csv", (string)contents.Element("content").Attribute("filename"));
            Assert.Equal("Spec;Value", specs[0]);
            Assert.StartsWith("\"Resolution\";", specs[1]);
            // No object named GUIRoot is in the scene after the benchmark run.
            Assert.Null(GameObject.Find("GUIRoot"));
            Assert.Contains("BENCHMARK requesting scene loc_hall", GameStart.Log);
            Assert.DoesNotContain("BENCHMARK requesting scene loc_cellar", GameStart.Log);
            // lgt_day is a light context with the postfix "day". Since no scenes exist here, the
            // hall and day-light pair is reported as missing.
            Assert.Contains("BENCHMARK combination loc_hall -> lgt_day does not exist", GameStart.Log);
            // after the start modules the benchmark waits a second
            Assert.True(Time.realtimeSinceStartup - started >= 1f);
        }
    }
}
