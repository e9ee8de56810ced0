/*
 * Records every warning, error, assert and exception logged during the run as a CSV row and as a
 * failure of the LoggedWarningOrError case, through a handler attached when the module is
 * constructed. Its Run, active on scene entry, calls PassIsNotFailed for that case.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.Scripts.Benchmark {
    public class LogModule : AbstractBenchmarkTestModule<LogTestCases> {
        public LogModule() {
            Application.logMessageReceived += OnLogRecceived;
        }

		public override ActivationType Activation {
			get {
				return ActivationType.SceneEnter;
			}
		}

		public override string Name {
			get {
				return "Log";
			}
		}

		private void OnLogRecceived(string msg, string stackTrace, LogType type) {
			switch (type) {
			case LogType.Assert:
			case LogType.Error:
			case LogType.Warning:
			case LogType.Exception:
                var writer = GetCsvWriter<Log>(null, -1, true);
				writer.WriteField(Log.Type, type);
				writer.WriteField(Log.Message, msg);
				writer.WriteField(Log.StackTrace, stackTrace);
				writer.CompleteRecord();
                AddFail(LogTestCases.LoggedWarningOrError, msg);
				break;
			default:
				break;
			}
		}

		public override IEnumerator Run(ActivationType type) 
        {
            PassIsNotFailed(LogTestCases.LoggedWarningOrError);
			yield break;
		}
    }
}
