/*
 * Times nested, labelled intervals on one shared stack. Push starts a timer, and each Pop stops
 * the most recently pushed one. Pop writes that label and its elapsed milliseconds to the Unity
 * log and appends it to time.log in the application data folder. Pops must follow pushes in
 * last-in, first-out order; a Pop on an empty stack does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public static class TimeLogger
    {
        private class LogEntry
        {
            public LogEntry(string msg)
            {
                Message = msg;
                _start = DateTime.Now;
            }

            public string Message { get; private set; }
            public double ElapsedMs { get { return (DateTime.Now - _start).TotalMilliseconds; } }

            private DateTime _start;
        }

        public static void Push(string msg)
        {
            _entries.Push(new LogEntry(msg));
        }

        public static void Pop()
        {
            if (_entries.Count > 0)
            {
                LogEntry entry = _entries.Pop();
                // The prefix has one dot per timer still open. An entry popped with two timers
                // beneath it is written as ".. label:" followed by a tab and a time such as "12.34
                // ms".
                WriteLine(GetPoints(_entries.Count) + " " + entry.Message + ":\t" + entry.ElapsedMs.ToString("0.00")  + " ms");
                if (_entries.Count == 0)
                {
                    // A blank line marks the end of each outermost timing block.
                    WriteLine(string.Empty);
                }
            }
        }

        private static string GetPoints(int num)
        {
            string result = string.Empty;

            for (int i = 0; i < num; ++i)
            {
                result += ".";
            }

            return result;
        }

        private static void WriteLine(string line)
        {
            Debug.Log("[TimeLog] " + line);
            try
            {
                using (StreamWriter sw = File.AppendText(Path.Combine(UnityEngine.Application.dataPath, "time.log")))
                {
                    sw.WriteLine(line);
                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
        }


        private static Stack<LogEntry> _entries = new Stack<LogEntry>();
    }
}
