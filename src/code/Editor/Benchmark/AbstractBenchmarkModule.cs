/*
 * Base classes for benchmark modules. Each module gets a shared writer and an output folder
 * through Initialize and a context string through SetContext, and is run as a coroutine through
 * Run. CSV writers are created by the shared writer on first request and cached per file name, so
 * repeated requests reuse one stream until CloseCsvWriter drops it. The enum-based test module
 * collects pass/fail results per test case during a run. ReportTestcases then turns each recorded
 * case into a testcase XML element and discards its result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Xml;
using System.Text;

namespace Assets.Code.Scripts.Benchmark
{
    public abstract class AbstractBenchmarkModule
    {
        protected BenchmarkWriter _writer;
        protected string _targetFolder;
        protected string _context;
        private Dictionary<string, StreamWriter> _writers = new Dictionary<string, StreamWriter>();
        /// <summary>
        /// Cache keyed by file name. It holds writers of different enum types, so GetCsvWriter gets
        /// the typed writer back with a cast.
        /// </summary>
        private Dictionary<string, BenchmarkCsvWriter> _csvWriters = new Dictionary<string, BenchmarkCsvWriter>();

        public abstract ActivationType Activation { get; }
        public abstract string Name { get; }

        public virtual void Initialize(BenchmarkWriter writer, string targetFolder)
        {
            _writer = writer;
            _targetFolder = targetFolder;
        }

        /// <summary>
        /// The context becomes the default CSV file name prefix and the testcase classname, so it
        /// must be set before either of those is created.
        /// </summary>
        public void SetContext(string context)
        {
            _context = context;
        }

        public abstract System.Collections.IEnumerator Run(ActivationType type);

        protected BenchmarkCsvWriter<T> GetCsvWriter<T> (string filename = null, int depth = -1, bool hidden = false) where T : struct, IConvertible
        {
            // Default name example: context "Level1" with an enum type named Frame gives
            // "Level1+Frame.csv".
            if (string.IsNullOrEmpty(filename))
            {
                filename = _context + "+" + typeof(T).Name + ".csv";
            }
            // Only the first request for a file name creates a writer. Later calls ignore depth
            // and hidden and return the cached writer.
            if (!_csvWriters.ContainsKey(filename))
            {
                _csvWriters.Add(filename, _writer.CreateCsv<T>(filename, depth, hidden));
            }
            // If the file name was first created for a different enum type, the as cast yields
            // null.
            return _csvWriters[filename] as BenchmarkCsvWriter<T>;

        }

        protected void CloseCsvWriter(BenchmarkCsvWriter writer)
        {
            // Removing inside the foreach works only because break follows at once, so the
            // enumerator is never advanced after the dictionary changes.
            foreach (var pair in _csvWriters)
            {
                if (pair.Value == writer)
                {
                    _csvWriters.Remove(pair.Key);
                    break;
                }
            }

            // The writer is closed even when it was not found in the cache.
            writer.Close();
        }

        protected string GetMegabyteMemoryString(long bytes)
        {
            // Bytes are divided by 1024 twice and shown with three decimals, e.g. 1572864 gives
            // "1.500". The decimal separator follows the current culture.
            return "" + ((double)bytes / 1024.0 / 1024.0).ToString("0.000");
        }
    }

    public abstract class AbstractBenchmarktestModule : AbstractBenchmarkModule
    {
        public abstract void ReportTestcases(XmlElement testNode);
    }

    public abstract class AbstractBenchmarkTestModule<T> : AbstractBenchmarktestModule where T : struct, IConvertible
    {
        private Dictionary<T, TestDetails> _details = new Dictionary<T, TestDetails>();

        /// <summary>
        /// The struct and IConvertible constraint also admits types such as int, so the enum
        /// requirement can only be checked at run time here.
        /// </summary>
        public AbstractBenchmarkTestModule()
        {
            if (!typeof(T).IsEnum)
            {
                throw new System.ArgumentException("T must be an enumerated type");
            }
        }

        public override void ReportTestcases(XmlElement testNode)
        {
            // Every enum value is visited, but a case is appended only when ReportTestcase found a
            // recorded result for it.
            foreach (var testcase in Enum.GetValues(typeof(T)))
            {
                // Create an element for the testcase
                var node = testNode.OwnerDocument.CreateElement("testcase");
                node.SetAttribute("classname", _context);
                node.SetAttribute("name", testcase.ToString());
                if (ReportTestcase((T)testcase, node))
                {
                    // Add node to testsuite
                    testNode.AppendChild(node);
                    // The tests attribute counts the appended cases and starts at 1 when absent.
                    // An existing non-numeric value makes int.Parse throw.
                    if (testNode.HasAttribute("tests"))
                    {
                        var tests = int.Parse(testNode.GetAttribute("tests"));
                        testNode.SetAttribute("tests", (tests + 1).ToString());
                    }
                    else
                    {
                        testNode.SetAttribute("tests", "1");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a case with no recorded result, and the caller then drops the node. A
        /// passed case gets no child element. The result is removed after reporting, so a later
        /// report shows the case again only if new results were recorded.
        /// </summary>
        public bool ReportTestcase(T testcase, XmlElement node)
        {
            if (!_details.ContainsKey(testcase))
            {
                return false;
            }
            if (!_details[testcase].passed)
            {
                // Mark testcase as failed
                var failNode = node.OwnerDocument.CreateElement("failure");
                failNode.SetAttribute("type", "failure");

                if (_details[testcase].HasDetails())
                {
                    // Add fail details
                    failNode.AppendChild(node.OwnerDocument.CreateCDataSection(_details[testcase].GetDetails()));
                }

                node.AppendChild(failNode);
            }

            // Remove details
            _details.Remove(testcase);
            return true;
        }

        /// <summary>
        /// Records a pass only when nothing is recorded yet, so it never overwrites an earlier
        /// failure; calling it after AddFail has no effect.
        /// </summary>
        protected void PassIsNotFailed(T testcase)
        {
            if (!_details.ContainsKey(testcase))
            {
                _details.Add(testcase, new TestDetails(true));
            }
        }

        /// <summary>
        /// A failure always wins, because an existing pass entry is flipped to failed. With a
        /// source, the text plus the object's hierarchy path is added even when details is empty.
        /// Without one, empty details add nothing.
        /// </summary>
        protected void AddFail(T testcase, string details = "", GameObject source = null)
        {
            if (!_details.ContainsKey(testcase))
            {
                _details.Add(testcase, new TestDetails(false));
            }
            else
            {
                _details[testcase].passed = false;
            }
            if (source != null)
            {
                _details[testcase].details.Add(details + " " + GetGameObjectPath(source));
            }
            else if (!string.IsNullOrEmpty(details))
            {
                _details[testcase].details.Add(details);
            }
        }

        /// <summary>
        /// Builds the path recursively from the root down, e.g. Gun under Player under Root gives
        /// "Root/Player/Gun".
        /// </summary>
        private string GetGameObjectPath(GameObject source)
        {
            if (source.transform.parent == null)
            {
                return source.name;
            }
            return GetGameObjectPath(source.transform.parent.gameObject) + "/" + source.name;
        }

        private class TestDetails
        {
            public bool passed;
            public List<string> details = new List<string>();

            public TestDetails(bool passed)
            {
                this.passed = passed;
            }

            internal string GetDetails()
            {
                // Each detail ends with a line break, so the CDATA holds one message per line.
                var builder = new StringBuilder();
                foreach (var detail in details)
                {
                    builder.AppendLine(detail);
                }
                return builder.ToString();
            }

            internal bool HasDetails()
            {
                return details.Count > 0;
            }
        }
    }
}
