using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ContentBuilder
{
    /// <summary>
    /// An XML file as the tree XmlContentReader reads: name, attribute count, (name, value) pairs, child count, children.
    /// Text and comments are left out (the reader has no place for them).
    /// </summary>
    internal static class XmlnodeWriter
    {
        public static void Write(string xmlPath, string xnbPath)
        {
            var root = XDocument.Load(xmlPath).Root;
            Xnb.Write(xnbPath, Xnb.XmlReader, writer => WriteNode(writer, root));
        }

        private static void WriteNode(BinaryWriter writer, XElement element)
        {
            writer.Write(element.Name.LocalName);
            var attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            writer.Write(attributes.Count);
            foreach (var attribute in attributes)
            {
                writer.Write(attribute.Name.LocalName);
                writer.Write(attribute.Value);
            }

            var children = element.Elements().ToList();
            writer.Write(children.Count);
            foreach (var child in children)
            {
                WriteNode(writer, child);
            }
        }
    }
}
