/*
 * Turns a sequence of command-line tokens into a name/value table, then answers typed lookups
 * against it. The constructor walks the tokens once and keeps at most one pending switch name
 * between tokens: a following bare token becomes that switch's value, and a switch with nothing
 * after it is stored as "true". Only the first value seen for a name is kept. Keys live in a
 * StringDictionary, so lookups ignore case. The getters return a caller-supplied default when a
 * name is absent or its text will not convert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace game.util
{
    public class Arguments
    {
        private readonly StringDictionary _parameters;

        public Arguments(IEnumerable<string> args)
        {
            // Definition: Allows ‘-‘, ‘--‘ and ‘/’ as switch delimiters, supports naked parameters
            // Parses parameters that are:
            // -param value
            // -param=value
            // -param:value
            // /param:value

            _parameters = new StringDictionary();
            // Split with a limit of 3 sorts each token into one of three shapes: "value" gives one
            // part, "-p" gives ["", "p"], and "-p:v" or "--p=v" gives ["", "p", "v"]. The leading
            // delimiter yields the empty first part, and the limit keeps any later ':' or '='
            // inside the value.
            var spliter = new Regex("^-{1,2}|^/|=|:", RegexOptions.IgnoreCase|RegexOptions.Compiled);
            // Removes at most one quote from each end, so "'abc'" and "\"abc\"" both become abc.
            var remover = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase|RegexOptions.Compiled);
            // Holds the switch still waiting for a value; it is null when there is none.
            string parameter = null;
            string[] parts;
            foreach(string arg in args)
            {
                parts = spliter.Split(arg,3);
                switch (parts.Length)
                {
                    // A bare token with no pending switch is dropped.
                    case 1:
                        // Found a value without a switch (for example "file572.txt")
                        if (parameter != null)
                        {
                            // This check and the ones below make the first occurrence of a name
                            // win, so "-p a -p b" keeps a.
                            if (!_parameters.ContainsKey(parameter))
                            {
                                parts[0] = remover.Replace(parts[0], "$1");
                                _parameters.Add(parameter, parts[0]);
                            }
                            parameter = null;
                        }
                        break;

                    case 2:
                        // Found a switch, but without it's value ("monkey -m")
                        if (parameter != null)
                        {
                            if (!_parameters.ContainsKey(parameter))
                            {
                                _parameters.Add(parameter, "true");
                            }
                        }
                        // The new switch waits to see whether the next token is its value.
                        parameter = parts[1];
                        break;

                    case 3:
                        // Found a switch, and it's value ("prog -p:value")
                        // Previous switch wasn't followed by its value, add previous as switch
                        if (parameter != null)
                        {
                            if (!_parameters.ContainsKey(parameter)) 
                            {
                                _parameters.Add(parameter, "true");
                            }
                        }
                        parameter = parts[1];
                        if (!_parameters.ContainsKey(parameter))
                        {
                            parts[2] = remover.Replace(parts[2], "$1");
                            _parameters.Add(parameter, parts[2]);
                        }
                        parameter = null;
                        break;
                }
            }

            // The last switch wasn't followed by it’s value, add it as valueless
            if (parameter != null)
            {
                if (!_parameters.ContainsKey(parameter))
                {
                    _parameters.Add(parameter, "true");
                }
            }
        }

        /// <summary>
        /// Builds one "-name : value" line per entry, with newlines only between entries. Names
        /// come out in StringDictionary's lower-case form and in its enumeration order.
        /// </summary>
        public string ListParameters()
        {
            var p = new StringBuilder();
            foreach (DictionaryEntry s in _parameters)
            {
                if (p.Length > 0)
                {
                    p.AppendLine();
                }

                p.AppendFormat("-{0} : {1}", s.Key, s.Value);
            }

            return p.ToString();
        }

        /// <summary>
        /// Returns null for a name that was never parsed, and every getter below relies on that.
        /// </summary>
        private string this[string param]
        {
            get { return (_parameters[param]); }
        }

        /// <summary>
        /// A switch given with "-p=" stores an empty value, and HasParam still reports it as
        /// present.
        /// </summary>
        public bool HasParam(string param)
        {
            return (this[param] != null);
        }

        /// <summary>
        /// InvariantCulture makes "1.5" parse the same way under any locale. Text that will not
        /// convert, such as "abc", returns the default.
        /// </summary>
        public float GetFloatParam(string param, float defaultValue = 0.0f)
        {
            try
            {
                return (this[param] == null ? defaultValue : Convert.ToSingle(this[param], CultureInfo.InvariantCulture));
            }
            catch
            {
                return defaultValue;
            }
        }

        public int GetIntParam(string param, int defaultValue = 0)
        {
            try
            {
                // Unlike GetFloatParam, this uses the current culture.
                return (this[param] == null ? defaultValue : Convert.ToInt32(this[param]));
            }
            catch
            {
                return defaultValue;
            }
        }

        public bool GetBoolParam(string param, bool defaultValue = false)
        {
            try
            {
                // A bare switch stores "true" and so gives true. Text such as "1" or "yes" cannot
                // be converted and gives the default.
                return (this[param] == null ? defaultValue : Convert.ToBoolean(this[param]));
            }
            catch
            {
                return defaultValue;
            }
        }

        public string GetStringParam(string param, string defaultValue = null)
        {
            // An empty value counts as missing here, so "-p=" gives defaultValue.
            return (string.IsNullOrEmpty(this[param]) ? defaultValue : this[param]);
        }
    }
}
