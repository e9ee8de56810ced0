/*
 * Wraps a single XmlElement and gives path queries, child creation, and attribute and text access
 * over it. The three constructors start from a new document with an empty root, a parsed stream,
 * or an element that already exists; FromString parses text the same way. Each child that is read
 * or created is wrapped in a new helper over the same document. Changes made through any helper
 * therefore show in the whole tree and in ToString of the root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace GalsaNia.GameCoreLib.Util
{
    // One element of an XML document, with the small reads and writes the game makes on it.
    public class XmlHelper
    {
        /// <summary>
        /// The wrapped element; its OwnerDocument is the document shared by every helper made from
        /// it.
        /// </summary>
        private readonly XmlElement _element;

        public XmlHelper(string rootName)
        {
            var document = new XmlDocument();
            _element = document.CreateElement(rootName);
            document.AppendChild(_element);
        }

        public XmlHelper(Stream stream)
        {
            var document = new XmlDocument();
            document.Load(stream);
            _element = document.DocumentElement;
        }

        public XmlHelper(XmlElement element)
        {
            _element = element;
        }

        public static XmlHelper FromString(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return new XmlHelper(document.DocumentElement);
        }

        public XmlDocument Document
        {
            get { return _element.OwnerDocument; }
        }

        public XmlElement Elelemt
        {
            get { return _element; }
        }

        public string Name
        {
            get { return _element.Name; }
        }

        public XmlHelper GetChildNode(string path)
        {
            // The path is XPath evaluated from this element; no match, or a match that isn't an
            // element, gives null.
            var node = _element.SelectSingleNode(path) as XmlElement;
            return node == null ? null : new XmlHelper(node);
        }

        public IEnumerable<XmlHelper> GetChildNodes(string path)
        {
            // The results are copied into a list at once, so later changes to the tree don't
            // change which helpers the list holds.
            return _element.SelectNodes(path).OfType<XmlElement>().Select(e => new XmlHelper(e)).ToList();
        }

        public IEnumerable<XmlHelper> GetChildNodesOnly(string name)
        {
            // Unlike GetChildNodes, this looks only at direct child elements and compares the name
            // literally, not as a path.
            return _element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name).Select(e => new XmlHelper(e)).ToList();
        }

        public XmlHelper CreateChildNode(string name)
        {
            // Created through the shared document so that it can be appended to this element.
            var child = Document.CreateElement(name);
            _element.AppendChild(child);
            return new XmlHelper(child);
        }

        public XmlHelper GetOrCreateChildNode(string name)
        {
            // Returns the first direct child with that name when there is one; only otherwise is a
            // new child appended.
            return GetChildNodesOnly(name).FirstOrDefault() ?? CreateChildNode(name);
        }

        public string GetAttribute(string name, string defaultValue = null)
        {
            // An attribute that is present but empty gives the empty string, not the default.
            return _element.HasAttribute(name) ? _element.GetAttribute(name) : defaultValue;
        }

        public T GetAttribute<T>(string name, T defaultValue)
        {
            // Converts with the invariant culture, so "1.5" reads as 1.5 for a float on any
            // machine; text that doesn't convert throws instead of giving the default.
            return _element.HasAttribute(name) ? (T)Convert.ChangeType(_element.GetAttribute(name), typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }

        public void SetAttribute(string name, string value)
        {
            _element.SetAttribute(name, value);
        }

        public void SetAttribute<T>(string name, T value)
        {
            // Written with the invariant culture so that GetAttribute<T> reads it back the same
            // way; 1.5f is stored as "1.5".
            _element.SetAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public string GetText()
        {
            return _element.InnerText;
        }

        public void SetText(string text)
        {
            // Setting InnerText replaces all child nodes, child elements included; null becomes
            // empty text.
            _element.InnerText = text ?? string.Empty;
        }

        public void SetValue(string value)
        {
            SetText(value);
        }

        public void ImportElement(XmlElement element)
        {
            // The element may belong to another document, so it is deep-copied into this one
            // first; the original stays where it was.
            _element.AppendChild(Document.ImportNode(element, true));
        }

        public override string ToString()
        {
            return _element.OuterXml;
        }
    }
}
