/*
 * Builds contents.xml, an index of benchmark output files grouped in nested section elements, and
 * rewrites it after each section push and each added file. PushContext and PopContext move a
 * cursor through the section tree and keep its depth, so callers must pair them. Files are
 * attached at the cursor or at a shallower depth.
 */
using System;
using System.IO;
using System.Xml;

namespace Assets.Code.Scripts.Benchmark {
	public class BenchmarkWriter {
		private XmlDocument _doc;

		private XmlElement _currentContextNode;

		private int _currentDepth;

		private string _targetFolder;

		public int CurrentDepth {
			get {
				return _currentDepth;
			}
		}

		public BenchmarkWriter(string targetFolder) {
			_doc = new XmlDocument();
			_currentContextNode = _doc.CreateElement("Sections");
			_doc.AppendChild(_currentContextNode);
			_targetFolder = targetFolder;
			Save();
		}

		public void PushContext(string name) {
			XmlElement contextNode = _doc.CreateElement("section");
			contextNode.SetAttribute("name", name);
			_currentContextNode.AppendChild(contextNode);
			_currentContextNode = contextNode;
			_currentDepth++;
			Save();
		}

		public void PopContext() {
			_currentContextNode = _currentContextNode.ParentNode as XmlElement;
			_currentDepth--;
		}

		/// <summary>
		/// A non-negative depth climbs parents from the current depth until it reaches that depth
		/// or the root. At depth 3, depth 1 climbs two levels and depth 0 reaches the Sections
		/// root, while -1 keeps the current section. A depth deeper than the current one climbs all
		/// the way to the root.
		/// </summary>
		public void AddFile(string type, string filename, int depth = -1,
			bool hidden = false) {
			var currentNode = _currentContextNode;
			if (depth >= 0) {
				for (var d = _currentDepth; d != depth && d > 0; d--) {
					currentNode = currentNode.ParentNode as XmlElement;
				}
			}
			XmlElement fileNode = _doc.CreateElement("content");
			fileNode.SetAttribute("type", type);
			fileNode.SetAttribute("filename", filename);
			if (hidden) {
				fileNode.SetAttribute("hidden", hidden.ToString());
			}
			currentNode.AppendChild(fileNode);
			Save();
		}

		/// <summary>
		/// Registers the file in the index, then creates it in the target folder. The default depth
		/// of 0 files it under the root.
		/// </summary>
		public StreamWriter CreateFile(string type, string filename,
			int depth = 0, bool hidden = false) {
			AddFile(type, filename, depth, hidden);
			return File.CreateText(Path.Combine(_targetFolder, filename));
		}

		/// <summary>
		/// The enum's type name becomes the file type. Non-enum structs are rejected at runtime,
		/// because the generic constraint cannot require an enum.
		/// </summary>
		public BenchmarkCsvWriter<T> CreateCsv<T>(string filename, int depth,
			bool hidden = false)
			where T : struct, IConvertible {
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}
			return new BenchmarkCsvWriter<T>(
				CreateFile(typeof(T).Name, filename, depth, hidden));
		}

		private void Save() {
			_doc.Save(Path.Combine(_targetFolder, "contents.xml"));
		}
	}
}
