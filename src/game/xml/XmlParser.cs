/*
 * Walks an Xmlnode tree depth first, calling onEnter before a node's children and onExit after
 * them, and reports exceptions through onError. The path overload fetches the tree from
 * XmlManager.Instance, which must already exist.
 */
using System;
using game.logger;

namespace game.xml
{
	public abstract class XmlParser
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(XmlParser));

		public static bool Parse(string descriptorPath, Action<Xmlnode> onEnter = null, Action<Xmlnode> onExit = null, Action<string, Exception> onError = null)
		{
			return Parse(XmlManager.Instance.GetXml(descriptorPath), onEnter, onExit, onError);
		}

		public static bool Parse(Xmlnode node, Action<Xmlnode> onEnter = null, Action<Xmlnode> onExit = null, Action<string, Exception> onError = null)
		{
			var success = true;
			try
			{
				if (LogManager.IsTrace)
				{
					Logger.Trace("Entering node : {0}", node);
				}

				// pre-process
				onEnter?.Invoke(node);
				
				// children
				foreach (var child in node.Children)
				{
					// A child that throws is caught inside its own call, so its siblings and this
					// node's onExit still run; the result turns false but traversal continues.
					success &= Parse(child, onEnter, onExit, onError);
				}

				// post-process
				onExit?.Invoke(node);
			}
			catch (Exception e)
			{
				onError?.Invoke("Xml Parser : Error while parsing", e);
				return false;
			}

			return success;
		}
	}
}
