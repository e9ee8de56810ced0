using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
#if UNITY_5_4
using UnityEngine.VR;
#endif
#if UNITY_5 || UNITY_4_6
using UnityEngine.Profiling;
#endif

namespace Assets.Code.Scripts.Benchmark
{
    public class SystemInfoModule : AbstractBenchmarkModule
    {
        public enum SystemSpecs
        {
            Spec,
            Value
        }

        public override ActivationType Activation
        {
            get { return ActivationType.Start; }
        }

        public override string Name
        {
            get { return "SystemInfo"; }
        }

        public override IEnumerator Run(ActivationType type)
        {
            var writer = GetCsvWriter<SystemSpecs>(depth: 0, hidden: false);

            var resolution = Screen.currentResolution;

            writer.WriteField(SystemSpecs.Spec, "Resolution");
            writer.WriteField(SystemSpecs.Value, resolution.width + " x " + resolution.height + " (" + resolution.refreshRate + ")");
            writer.CompleteRecord();

            WriteSpecs(writer, typeof(SystemInfo));
            WriteSpecs(writer, typeof(QualitySettings));

            CloseCsvWriter(writer);
            yield break;
        }

        void WriteSpecs(BenchmarkCsvWriter<SystemSpecs> writer, Type specProvider)
        {
            var properties = specProvider.GetProperties();
            foreach (var p in properties)
            {
                var getMethod = p.GetGetMethod();
                if(getMethod == null) continue;
                if(getMethod.ReturnType.IsArray) continue;

                try
                {
                    var x = getMethod.Invoke(null, new object[] { });
                    writer.WriteField(SystemSpecs.Spec, p.Name);
                    writer.WriteField(SystemSpecs.Value, x);
                    writer.CompleteRecord();
                }
                catch (Exception)
                {
                }
            }
        }
        
    }
}
