/*
 * Runs an automated benchmark when the command line carries the benchmark flag and a target
 * folder, or when a run_benchmark launch file sits beside the data folder. After the game root
 * initializes, a coroutine job loads each root location context with each light context whose
 * combined scene exists. It runs the registered modules in the Start, SceneEnter, Shot (once per
 * camera director) and SceneExit phases. SetContext and the writer's section stack move in step,
 * so the modules and contents.xml track the current location, light and director. Test-module
 * results build up in testresults.xml, and a benchmark_done file marks completion.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.CommandLine;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Util;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Path = System.IO.Path;

namespace Assets.Code.Scripts.Benchmark {
	[InstantiateOnLoad]
	public class BenchmarkRunner : IBenchmarkRunner {
		/// <summary>
		/// Parsed launch settings. SkipContexts holds asset ids that are appended to the settings'
		/// ignore list, and a null TargetFolder makes SetupBenchmark fall back to a benchmark
		/// folder beside the data folder.
		/// </summary>
		public class BenchmarkOptions {
			public readonly List<string> SkipContexts = new List<string>();
			public bool Loop { get; set; }
			public string TargetFolder { get; set; }
			public bool QuitOnComplete { get; set; }
		}

		public const string CONTEXT_SEPARATOR = "+";

		private const string ROOT_CONTEXT = "main";

		private bool _quitOnComplete;

		/// <summary>
		/// Every phase call walks this list in order, and RunModules keeps only the modules whose
		/// Activation flags include the phase.
		/// </summary>
		private readonly List<AbstractBenchmarkModule> _modules =
			new List<AbstractBenchmarkModule>();

		private readonly ISceneManager _sceneManager;
		private readonly AssetPool _assetPool;
		private readonly ICameraManager _cameraManager;
		private readonly IJobSystem _jobSystem;
		private readonly IResourcePackageManager _resourceManager;

		private string _targetFolder;

		/// <summary>
		/// JUnit-style report. RunModules appends test cases under _testNode and saves the report
		/// after each test module.
		/// </summary>
		private XmlDocument _jUnitReport;
		private XmlElement _testNode;

		private BenchmarkWriter _writer;

		public BenchmarkRunner(IMessageBus messageBus,
			ISceneManager sceneManager,
			AssetPool assetPool,
			ICameraManager cameraManager,
			IJobSystem jobSystem,
			IResourcePackageManager resourceManager) {
			var commandLineArguments = System.Environment.GetCommandLineArgs();
			Debug.Log("Create BenchmarkRunner");
			// The launch file is read only when command-line parsing fails. ParseCommandLine
			// always assigns a fresh options object, so _options is non-null either way. With
			// neither source, no subscription is made and the benchmark never starts on its own.
			if (ParseCommandLine(out _options, commandLineArguments)
			|| ParseLaunchFile(ref _options)) {
				messageBus.Subscribe<GameRootInitializedMessage>(RunCommandLine);
				Debug.Log("Registered Benchmark to Run");
			}
			_quitOnComplete = _options.QuitOnComplete;

			this._sceneManager = sceneManager;
			this._assetPool = assetPool;
			this._cameraManager = cameraManager;
			this._jobSystem = jobSystem;
			this._resourceManager = resourceManager;

			// The order of this list is the order in which modules run within each phase.
			_modules.Add(new SystemInfoModule());
			_modules.Add(new ScriptsModule());
			_modules.Add(new MeshesModule());
			_modules.Add(new TexturesModule());
			_modules.Add(new MaterialsModule());
			_modules.Add(new ShaderModule());
			_modules.Add(new ScreenshotModule());
			_modules.Add(new RenderingModule());
		}

		private void RunCommandLine(GameRootInitializedMessage gameRootInitializedMessage) {
			RunBenchmark();
		}

		/// <summary>
		/// Returns true only when the benchmark flag and a target folder are both present. The
		/// first argument is skipped because GetCommandLineArgs puts the executable path there, and
		/// Path.GetFullPath resolves a relative target folder against the current working
		/// directory.
		/// </summary>
		private bool ParseCommandLine(out BenchmarkOptions options,
			string[] args) {
			options = new BenchmarkOptions();
			CommandLineParser parser =
				new CommandLineParser();
			if (!parser.Parse(args.Skip(1).ToArray())) {
				return false;
			}
			if (!parser.GetFlag("benchmark", 'b')) {
				return false;
			}
			options.Loop = parser.GetFlag("loop", 'l');
			options.SkipContexts.AddRange(
				parser.GetMultiValue<string>("skip", 's'));
			if (!parser.HasOption("targetFolder", 't')) {
				Debug.LogWarning("please specify targetfolder arg");
				return false;
			}
			options.TargetFolder = Path.GetFullPath(
				parser.GetValue<string>("targetFolder", 't', null));
			options.QuitOnComplete = parser.GetFlag("quitOnComplete");
			return true;
		}

		/// <summary>
		/// The trimmed file contents become the target folder. All other options keep their
		/// defaults, so loop, skip and quit are off.
		/// </summary>
		private bool ParseLaunchFile(ref BenchmarkOptions options) {
			string filename = PathUtil.Combine(Application.dataPath, "..",
				"run_benchmark");
			if (File.Exists(filename)) {
				Debug.Log("Launch file '" + filename + "' exists!");
				options = new BenchmarkOptions();
				options.TargetFolder = File.ReadAllText(filename).Trim();
				return true;
			} else {
				Debug.Log("Launch file '" + filename + "' DOES NOT exist!");
				return false;
			}
		}

		/// <summary>
		/// Deletes and recreates a benchmark folder next to the data folder. A failed delete or
		/// create is only logged, and the path is returned anyway.
		/// </summary>
		private string GetAndEnsureTargetFolder() {
			string benchmarkFolder = PathUtil.Combine(Application.dataPath,
				"..", "benchmark");
			try {
				if (System.IO.Directory.Exists(benchmarkFolder)) {
					System.IO.Directory.Delete(benchmarkFolder, true);
				}

				System.IO.Directory.CreateDirectory(benchmarkFolder);
			} catch (System.Exception e) {
				Debug.LogException(e);
			}
			return benchmarkFolder;
		}

		/// <summary>
		/// Coroutine body run by the benchmark job. Each nested module enumerator is pumped by
		/// hand, so its yields pass straight through to the job.
		/// </summary>
		private IEnumerator RunBenchmarkOperation(BenchmarkSettings settings) {
			Debug.Log("BENCHMARK start");
			GameObject.Find("GUIRoot").SetActive(false);
			SetContext(ROOT_CONTEXT);
			// With vSync off, the frame rate is not capped at the display refresh, so frame
			// timings reflect rendering cost.
			QualitySettings.vSyncCount = 0;
			var op = RunModules(ActivationType.Start);
			while (op.MoveNext()) {
				yield return op.Current;
			}

			// Only top-level contexts on the location layer are visited. Ignored ids come from the
			// settings asset plus any skip values.
			IContextProvider[] locationContexts =
				_assetPool.GetComponents<IContextProvider>(
					(c) => c.Parent == null && c.Layer == "location").ToArray();
			foreach (var locationContext in locationContexts) {
				if (settings.IgnoredContextIds.Contains(
					AssetComponentUtility.GetAssetId(locationContext))) {
					continue;
				}
				Debug.Log("BENCHMARK requesting scene "
						  + AssetComponentUtility.GetAssetId(locationContext));
				var sceneOp =
					_resourceManager.RequestScene(
						AssetComponentUtility.GetAssetId(locationContext),
						"benchmark");
				// A null scene request is treated as already loaded and is not awaited.
				while (sceneOp != null && !sceneOp.IsDone) {
					yield return null;
				}
				IContextProvider[] lightContexts =
					_assetPool.GetComponents<IContextProvider>(
						(c) => c.Parent == null && c.Layer == "light")
					.ToArray();
				foreach (var lightContext in lightContexts) {
					if (settings.IgnoredContextIds.Contains(
						AssetComponentUtility.GetAssetId(lightContext))) {
						continue;
					}
					// A pairing runs only when a scene named location id + "_" + light postfix
					// exists. The same string becomes contextId, so location L with postfix P
					// gives L_P.
					if (!LightCombinationExists(locationContext,
						lightContext)) {
						Debug.Log("BENCHMARK combination "
								  + AssetComponentUtility
								  .GetAssetId(locationContext) + " -> "
								  + AssetComponentUtility
								  .GetAssetId(lightContext)
								  + " does not exist");
						continue;
					}
					// The writer section L_P opened here is closed after SceneExit, and the
					// director sections nest inside it.
					SetContext(ROOT_CONTEXT);
					string contextId = AssetComponentUtility
						.GetAssetId(locationContext) + "_"
					                   + lightContext.AdditionalResourcePostfix;
					Debug.Log("BENCHMARK context: " + contextId);
					_writer.PushContext(contextId);

					SetContext(contextId);

					// Only the location's activation job is awaited; the light context is switched
					// straight after, without waiting.
					var sceneJob =
						_sceneManager.SetActiveContext(locationContext,
							string.Empty);
					_sceneManager.SetActiveContext(lightContext, string.Empty);
					while (!sceneJob.IsDone) {
						yield return null;
					}
					op = RunModules(ActivationType.SceneEnter);
					while (op.MoveNext()) {
						yield return op.Current;
					}
					// The cutscene camera is excluded. When no other director exists, the Shot
					// phase still runs once under the name none.
					var benchmarkDirectors =
						_cameraManager.DirectorIds
							.Where((id) => id != "CUTSCENE_CAMERA");
					if (benchmarkDirectors.Count() > 0) {
						foreach (string directorId in _cameraManager.DirectorIds.Where((id) => id != "CUTSCENE_CAMERA")) {
							_writer.PushContext(directorId);
							Debug.Log("BENCHMARK director: " + contextId + "+"
									  + directorId);
							// For director D the module context becomes L_P+D, and it is reset to
							// the root context after each shot.
							SetContext(contextId + "+" + directorId);
							// Makes sure a focus transform exists before switching to the
							// director.
							if (CameraDirector.MainFocus == null) {
								CameraDirector.MainFocus =
									GameObject.Instantiate(
										new GameObject()).transform;
							}
							_cameraManager.SwitchToDirector(directorId, false);
							op = RunModules(ActivationType.Shot);
							while(op.MoveNext()) {
								yield return op.Current;
							}
							_writer.PopContext();
							SetContext(ROOT_CONTEXT);
						}
					} else {
						string directorId = "none";
						_writer.PushContext(directorId);
						Debug.Log("BENCHMARK director: " + contextId + "+"
								  + directorId);
						SetContext(contextId + "+" + directorId);
						op = RunModules(ActivationType.Shot);
						while (op.MoveNext()) {
							yield return op.Current;
						}
						_writer.PopContext();
						SetContext(ROOT_CONTEXT);
					}
					// Restores the scene context so that SceneExit modules report under L_P rather
					// than under a director.
					SetContext(contextId);
					op = RunModules(ActivationType.SceneExit);
					while (op.MoveNext()) {
						yield return op.Current;
					}
					SetContext(ROOT_CONTEXT);
					_writer.PopContext();
				}
				Debug.Log("BENCHMARK Clearing scene");
				// Loading the empty scene unloads the benchmark scene before its resources are
				// released. The null yield then gives one frame before the next location is
				// requested.
				UnityEngine.SceneManagement.SceneManager.LoadScene("empty");
				Debug.Log("BENCHMARK release scene "
						  + AssetComponentUtility.GetAssetId(locationContext));
				_resourceManager.ReleaseScene(
					AssetComponentUtility.GetAssetId(locationContext),
					"benchmark");
				yield return null;
			}
			Debug.Log("BENCHMARK Done!");
			// Empty marker file that signals the run has finished.
			File.Create(Path.Combine(_targetFolder, "benchmark_done")).Close();
			if (_quitOnComplete) {
				Application.Quit();
			}
		}

		/// <summary>
		/// Sets up output before the job is created, so every module is initialized with the writer
		/// first. Command-line skip ids are appended to the loaded settings' ignored ids.
		/// </summary>
		public void RunBenchmark() {
			SetupBenchmark();
			var job =
				_jobSystem.CreateJob<CoroutineJob>("benchmark");
			var settings =
				Resources.Load<BenchmarkSettings>("Benchmark/settings");
			if (_options.SkipContexts.Count > 0) {
				List<string> ignoredContextIds = new List<string>();
				ignoredContextIds.AddRange(settings.IgnoredContextIds);
				ignoredContextIds.AddRange(_options.SkipContexts);
				settings.IgnoredContextIds = ignoredContextIds.ToArray();
			}
			job.Operation = RunBenchmarkOperation(settings);
			job.Execute();
		}

		/// <summary>
		/// Any existing target folder is deleted with its contents and then recreated, so each run
		/// starts empty. The report starts as a testsuite element with tests set to 0, and every
		/// module is initialized with the new writer and folder.
		/// </summary>
		private void SetupBenchmark() {
			if (_options.TargetFolder == null) {
				_targetFolder = GetAndEnsureTargetFolder();
			} else {
				if (System.IO.Directory.Exists(_options.TargetFolder)) {
					System.IO.Directory.Delete(_options.TargetFolder, true);
				}

				System.IO.Directory.CreateDirectory(_options.TargetFolder);
				_targetFolder = _options.TargetFolder;
			}
			_jUnitReport = new XmlDocument();
			_testNode = _jUnitReport.CreateElement("testsuite");
			_testNode.SetAttribute("tests", "0");
			_jUnitReport.AppendChild(_testNode);

			_writer = new BenchmarkWriter(_targetFolder);
			_modules.ForEach(m => m.Initialize(_writer, _targetFolder));
		}

		string _context;

		BenchmarkOptions _options;

		/// <summary>
		/// Checks that the combined location_light scene exists, using the same id rule as
		/// contextId.
		/// </summary>
		private bool LightCombinationExists(
			IContextProvider locationContext,
			IContextProvider lightContext) {
			var resourceManager =
				ServiceLocator.GetService<IResourcePackageManager>();
			return resourceManager.SceneExists(
				AssetComponentUtility.GetAssetId(locationContext) + "_"
				+ lightContext.AdditionalResourcePostfix);
		}

		/// <summary>
		/// A module runs when its Activation flags contain the whole requested phase. After each
		/// test module, its cases are appended to the testsuite node and testresults.xml is
		/// rewritten, so partial results stay on disk if the run stops. A one-second real-time wait
		/// ends every phase, even when no module matched.
		/// </summary>
		private IEnumerator RunModules(ActivationType type) {
			var activeModules = _modules
				.Where(m => (m.Activation & type) == type);
			foreach (var module in activeModules) {
				Debug.Log("BENCHMARK Run Module " + module.Name + "(" + type
						+ ")");
				var c = module.Run(type);
				while (c.MoveNext()) {
					yield return c.Current;
				}
				if (module is AbstractBenchmarktestModule) {
					(module as AbstractBenchmarktestModule).ReportTestcases(_testNode);
					_jUnitReport.Save(Path.Combine(_targetFolder, "testresults.xml"));
				}
				Debug.Log("Module " + module.Name + " done!");
			}
			yield return new WaitForSecondsRealtime(1f);
		}

		/// <summary>
		/// Stores the context and forwards it to every module. It is called before each phase so
		/// that modules see the matching location, light or director.
		/// </summary>
		private void SetContext(string context) {
			_context = context;
			_modules.ForEach(m => m.SetContext(context));
		}
	}
}
