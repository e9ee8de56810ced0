/*
 * Adds a debug-menu entry that starts the benchmark through the IBenchmarkRunner service.
 */
using System;
using Assets.Code.Scripts.DebugView;
using Assets.Code.Scripts.Benchmark;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Benchmark
{
    public class BenchmarkDebugMode : AbstractOptionsDebugMode
    {
        private bool _running = false;

        public override string Description
        {
            get
            {
                return "Run Benchmark";
            }
        }

        public override string Name
        {
            get
            {
                return "Benchmark";
            }
        }

        public override int Priority
        {
            get
            {
                return 100;
            }
        }

        protected override void FillOptions(OptionsCollection options)
        {
            // The option is offered only until the benchmark has been started, and nothing in this
            // class sets _running back to false.
            if (!_running)
            {
                options.AddOption("RunBenchmark", new Action(RunBenchmark));
            }
        }

        private void RunBenchmark()
        {
            ServiceLocator.GetService<IBenchmarkRunner>().RunBenchmark();
            _running = true;
            // Rebuilding after the flag is set removes the option, so the benchmark cannot be
            // started twice from this menu.
            RebuildOptions();
        }
    }
}
