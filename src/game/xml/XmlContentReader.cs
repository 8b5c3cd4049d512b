/*
 * Rebuilds an Xmlnode tree from compiled content. Each node is read as its name, then an attribute
 * count with name/value string pairs, then a child count followed by each child in the same
 * layout, depth first.
 */
using Microsoft.Xna.Framework.Content;
using game.logger;

namespace game.xml
{
	public class XmlContentReader : ContentTypeReader<Xmlnode>
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(XmlContentReader));

		protected override Xmlnode Read(ContentReader input, Xmlnode existingInstance)
		{
			Logger.Info("Loading xml");
			return Read(input);
		}

		private Xmlnode Read(ContentReader input)
		{
			// read the node itself
			var node = new Xmlnode();
			node.Name = input.ReadString();

			// read attributes
			var attributesCount = input.ReadInt32();
			for (var i = 0; i < attributesCount; i++)
			{
				var attributeName = input.ReadString();
				var attributeValue = input.ReadString();

				// A repeated attribute name keeps the last value read.
				node.Attributes[attributeName] = attributeValue;
			}

			// and its children
			var childrenCount = input.ReadInt32();
			for (var i = 0; i < childrenCount; i++)
			{
				node.Children.Add(Read(input));
			}

			return node;
		}
	}
}
