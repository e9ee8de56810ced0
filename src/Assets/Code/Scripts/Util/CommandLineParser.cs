/*
 * Splits an argument array into named options, each holding the list of values that follow it, and
 * offers typed lookups. Call Requires before Parse. Parse resets state, collects the options and
 * then checks the required names. Option names are case-insensitive because every lookup
 * lowercases the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BlackMirror.CommandLine
{
    public class CommandLineParser
    {
        private readonly Dictionary<string, List<string>> _options = new Dictionary<string, List<string>>();
        private readonly List<string> _requiredOptions = new List<string>();

        /// <summary>
        /// Stores the name lowercased and only once; it returns this so calls can be chained.
        /// </summary>
        public CommandLineParser Requires(string name)
        {
            if(!_requiredOptions.Contains(name.ToLower()))
                _requiredOptions.Add(name.ToLower());

            return this;
        }

        /// <summary>
        /// Any argument starting with '-' begins an option, with all leading dashes stripped, so a
        /// value such as "-5" also becomes an option. A repeated option appends to its existing
        /// list. A value before any option throws ArgumentException. The method returns false if a
        /// required option is absent.
        /// </summary>
        public bool Parse(string[] args)
        {
            _options.Clear();

            string currentName = null;
            foreach (var arg in args)
            {
                if (arg.StartsWith("-"))
                {
                    var name = arg.TrimStart('-').ToLower();
                    currentName = name;
                    if (!_options.ContainsKey(name))
                    {
                        _options.Add(currentName, new List<string>());
                    }
                }
                else
                {
                    if (currentName == null)
                        throw new ArgumentException("missing option for argument: " + arg);
                    _options[currentName].Add(arg);
                }
            }


            foreach (var requ in _requiredOptions)
            {
                if (!_options.ContainsKey(requ))
                    return false;
            }

            return true;
        }

        public bool HasOption(string name)
        {
            return _options.ContainsKey(name.ToLower());
        }

        public bool HasOption(string name, char shortName)
        {
            return HasOption(name) || HasOption(shortName.ToString());
        }

        /// <summary>
        /// Returns last value of an option.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue = default(T))
            where T : IConvertible
        {
            if (!_options.ContainsKey(name.ToLower()) || _options[name.ToLower()].Count < 1)
            {
                return defaultValue;
            }
            var result = _options[name.ToLower()].First();
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), result);
            return (T)Convert.ChangeType(result, typeof(T));
        }

        /// <summary>
        /// Falls back to the short name whenever the long value equals defaultValue. With default
        /// 0, "--port 0 -p 8080" returns 8080.
        /// </summary>
        public T GetValue<T>(string name, char shortName, T defaultValue = default(T)) where T : IConvertible
        {
            T value = GetValue(name, defaultValue);
            if (value != null && !value.Equals(defaultValue))
                return value;
            return GetValue<T>(shortName.ToString(), defaultValue);
        }

        /// <summary>
        /// Yields every value in command-line order; a missing option yields nothing.
        /// </summary>
        public IEnumerable<T> GetMultiValue<T>(string name)
        {
            if (!_options.ContainsKey(name.ToLower()))
                yield break;
            foreach (var value in _options[name.ToLower()])
            {
                if (typeof(T).IsEnum)
                    yield return (T)Enum.Parse(typeof(T), value);
                else
                    yield return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        /// <summary>
        /// Long-name values come first, then short-name values.
        /// </summary>
        public IEnumerable<T> GetMultiValue<T>(string name, char shortName)
        {
            foreach (var value in GetMultiValue<T>(name))
                yield return value;
            foreach (var value in GetMultiValue<T>(shortName.ToString()))
                yield return value;
        }

        /// <summary>
        /// A present option counts as set unless any of its values is "false" in any case. "-v"
        /// alone gives true, and "-v FALSE" gives false.
        /// </summary>
        public bool GetFlag(string name)
        {
            if (!_options.ContainsKey(name.ToLower()))
                return false;

            if (_options[name.ToLower()].Any(arg => arg.ToLower()=="false"))
                return false;
            else
                return true;
        }

        public bool GetFlag(string name, char shortName)
        {
            return GetFlag(name) || GetFlag(shortName.ToString());
        }
    }
}
