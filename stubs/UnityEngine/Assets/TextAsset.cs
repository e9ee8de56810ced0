// Stand-in for the Unity engine: TextAsset, the text and bytes of a text file.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        private string _text;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                if (_text == null)
                {
                    using (var reader = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
                    {
                        _text = reader.ReadToEnd();
                    }
                }
                return _text;
            }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }
    }
}
