/*
 * Holds one XML element as a name, text value, attribute map and child list, and converts
 * attributes to typed values on request. The typed getters look the name up and log at trace level
 * when it is missing. The numeric and color getters then parse the value, using invariant culture
 * for numbers. On an exception they log a warning with the whole node from ToString and return the
 * default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using game.logger;
using game.util;

namespace game.xml
{
	public class Xmlnode
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(Xmlnode));

		public           string                           Name     = string.Empty;
		public           string                           Value    = string.Empty;
		public           Xmlnode                          Parent;
		public           Dictionary<string, string>       Attributes = new Dictionary<string, string>();
		public           List<Xmlnode>                    Children   = new List<Xmlnode>();

		public string GetAttribute(string attributeName, string defaultValue = null)
		{
			// A missing key leaves value null, so the default is returned; a present key returns
			// its string even when it is empty.
			if (!Attributes.TryGetValue(attributeName, out var value))
			{
				Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName,
				             defaultValue);
			}

			return value ?? defaultValue;
		}

		public int GetIntAttribute(string attributeName, int defaultValue = 0)
		{
			if (!Attributes.TryGetValue(attributeName, out var value))
			{
				Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName,
				             defaultValue);
			}

			if (value != null)
			{
				try
				{
					// Invariant culture keeps parsing independent of the player's locale: "12"
					// gives 12, while "1.5" throws, is logged and yields defaultValue.
					return Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Error while parsing xml attribute {0} for integer - node name is {1}, attribute value is {2}", attributeName, Name, value);
					Logger.Warn("Full node : {0}", ToString());
				}
			}

			return defaultValue;
		}

		public long GetLongAttribute(string attributeName, int defaultValue = 0)
		{
			if (!Attributes.TryGetValue(attributeName, out var value))
			{
				Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName,
				             defaultValue);
			}

			if (value != null)
			{
				try
				{
					return Convert.ToInt64(value, CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Error while parsing xml attribute {0} for integer - node name is {1}, attribute value is {2}", attributeName, Name, value);
					Logger.Warn("Full node : {0}", ToString());
				}
			}

			return defaultValue;
		}

		public float GetFloatAttribute(string attributeName, float defaultValue = 0)
		{
			if (!Attributes.TryGetValue(attributeName, out var value))
			{
				Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName,
				             defaultValue);
			}

			if (value != null)
			{
				try
				{
					// Under invariant culture "1.5" parses to 1.5 whatever the system's decimal
					// separator is.
					return Convert.ToSingle(value, CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Error while parsing xml attribute {0} for float - node name is {1}, attribute value is {2}", attributeName, Name, value);
					Logger.Warn("Full node : {0}", ToString());
				}
			}

			return defaultValue;
		}

		public bool GetBoolAttribute(string attributeName, bool defaultValue = false)
		{
			if (!Attributes.TryGetValue(attributeName, out var value))
			{
				Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName,
				             defaultValue);
			}

			if (value != null)
			{
				// The comparison ignores case, so "True" and "TRUE" give true. Any other present
				// value, such as "1" or "yes", gives false rather than defaultValue.
				return value.ToLowerInvariant() == "true";
			}
			
			return defaultValue;
		}

		public Color GetColorAttribute(string attributeName, Color defaultValue = default)
		{
			if (!Attributes.TryGetValue(attributeName, out var value))
			{
				Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName,
				             defaultValue);
			}

			if (value != null)
			{
				try
				{
					// Any exception from ColorUtil.ImportColor is logged and falls through to
					// defaultValue.
					return ColorUtil.ImportColor(value, defaultValue);
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Error while parsing xml attribute {0} for color - - node name is {1}, attribute value is {2}", attributeName, Name, value);
					Logger.Warn("Full node : {0}", ToString());
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// A non-empty Value wins. Otherwise the result is the name with each key=value pair, e.g.
		/// "sprite [w=32 h=16 ]" with a trailing space before the bracket, or just the name when
		/// there are no attributes.
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(Value))
			{
				if (Attributes.Count > 0)
				{
					var sb = new System.Text.StringBuilder(Name);
					sb.Append(" [");
					foreach (var attribute in Attributes)
					{
						sb.Append(attribute.Key ?? "null").Append("=").Append(attribute.Value ?? "null").Append(" ");
					}
					sb.Append("]");
					return sb.ToString();
				}
				
				return Name;
			}

			return Value;
		}
	}
}
