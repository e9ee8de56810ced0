/*
 * Writes a semicolon-separated CSV whose columns are the members of an enum type. The constructor
 * writes a header of member names. Callers then set fields with WriteField, and CompleteRecord
 * writes the row, clears it and flushes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Assets.Code.Scripts.Benchmark
{
    public abstract class BenchmarkCsvWriter
    {
        internal abstract void Close();
    }

    public class BenchmarkCsvWriter<T> : BenchmarkCsvWriter where T : struct, IConvertible
    {
        private StreamWriter _stream;
        private Dictionary<T, object> _values;
        
        public BenchmarkCsvWriter(StreamWriter stream) : base()
        {
            if (!typeof(T).IsEnum)
            {
                throw new System.ArgumentException("T must be an enumerated type");
            }
     
            _stream = stream;
            
            // Every field starts as null, so a field not written in a record comes out as an empty
            // quoted cell.
            var defs = Enum.GetValues(typeof(T)) as T[];
            _values = new Dictionary<T,object>();
            for (int i = 0; i < defs.Length; i++ )
            {
                _values.Add(defs[i], null);
                stream.Write(defs[i].ToString());
                if (i + 1 < defs.Length)
                {
                    stream.Write(';');
                }
            }
            stream.WriteLine();
            stream.Flush();
        }

        public void WriteField(T field, object data)
        {
            _values[field] = data;
        }

        /// <summary>
        /// Example with an enum {Time, Memory}: WriteField(Memory, 12) then CompleteRecord writes
        /// "";"12". Double quotes inside a value become single quotes, so they cannot end the
        /// quoted cell early.
        /// </summary>
        public void CompleteRecord()
        {
            var defs = Enum.GetValues(typeof(T)) as T[];
            for (int i = 0; i < defs.Length; i++)
            {
                _stream.Write('"');
                if (_values[defs[i]] != null)
                {
                    _stream.Write(_values[defs[i]].ToString().Replace('"', '\''));
                }
                _stream.Write('"');
                if (i + 1 < defs.Length)
                {
                    _stream.Write(';');
                }
                // Clearing here stops values from carrying over into the next record.
                _values[defs[i]] = null;
            }
            _stream.WriteLine();
            _stream.Flush();
        }

        internal override void Close()
        {
            _stream.Close();
        }
    }
}
