/*
 * Reads an XML stream line by line, buffering lines until one ends with '>', then treats the
 * buffered text as one tag and reports it through callbacks. ToNode pulls the tag name and quoted
 * attributes out with regular expressions. Parse keeps a stack of open nodes so each closing tag
 * is checked against the most recent opening one. Any exception escaping the loop is reported
 * through onError and makes Parse return false.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using game.logger;

namespace game.xml
{
    public abstract class XmlSaxParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(XmlSaxParser));


        public static bool Parse(Stream stream, Action<Xmlnode> onEnter = null, Action<Xmlnode> onExit = null, Action<string, Exception> onError = null, Action<string> onLog = null)
        {
            using TextReader textReader = new StreamReader(stream);
            try
            {
                Stack treeStack = new Stack();
                StringBuilder stringBuilder = new StringBuilder();
                string line = textReader.ReadLine();
                while (line != null)
                {
                    // Joined lines are separated by a space so a tag split across lines keeps its
                    // parts apart.
                    if (stringBuilder.Length > 0)
                        stringBuilder.Append(' ');
                    stringBuilder.Append(line);
                    // Text is handled only when a line ends with '>'. Buffered text left when the
                    // stream ends is dropped silently.
                    if (line.TrimEnd().EndsWith('>'))
                    {
                        string text = stringBuilder.ToString().Trim();
                        stringBuilder.Clear();

                        // Line Ignored
                        if (text.StartsWith("<?") || text.StartsWith("<!"))
                        {
                            // The next line must be read here because continue skips the read at
                            // the end of the loop.
                            line = textReader.ReadLine();
                            continue;
                        }

                        Xmlnode node = ToNode(text, onError);

                        // Exit Node
                        if (text.StartsWith("</"))
                        {
                            // A closing tag with no open node makes Pop throw, which the outer
                            // catch turns into a false result. On a name mismatch the popped node
                            // stays removed and onExit is not called.
                            Xmlnode enteredNode = (Xmlnode)treeStack.Pop();
                            if (enteredNode.Name != node.Name)
                            {
                                onError?.Invoke($"Unexpected exit node with name {node.Name} instead of expected {enteredNode.Name}", null);
                            }
                            else
                            {
                                onExit?.Invoke(enteredNode);
                            }

                        }
                        // Enter Node
                        else
                        {
                            // A tag ending in "/>" or text such as "<a>x</a>" on one line is
                            // entered and exited at once and never pushed.
                            onEnter?.Invoke(node);

                            // single node
                            if (text.EndsWith("/>") || text.Contains("</"))
                                onExit?.Invoke(node);
                            else
                                treeStack.Push(node);
                        }
                    }

                    line = textReader.ReadLine();
                }
            }
            catch (Exception ex)
            {
                onError?.Invoke("Xml Sax Parser : Error while parsing", ex);
                return false;
            }

            return true;
        }

        private static Xmlnode ToNode(string text, Action<string, Exception> onError)
        {
            Xmlnode node = new Xmlnode();
            node.Value = text;

            try
            {
                // Regex <
                string regex = @"<\/?(\w*)";
                MatchCollection regexMatches = Regex.Matches(text, regex);
                // Group 1 holds the word characters after "<" or "</". For "</item>" the name is
                // "item".
                node.Name = regexMatches[0].Groups[1].Value;

                // Regex key:value
                regex = @"[\w-]*=(['""])(?:(?!\1|\\).|\\.)*\1";
                regexMatches = Regex.Matches(text, regex);
                foreach (Match match in regexMatches)
                {
                    string attr = match.Value;
                    int posEqual = attr.IndexOf("=", StringComparison.Ordinal);
                    string name = attr.Substring(0, posEqual);
                    // This skips the '=' and the opening quote and drops the closing quote. For
                    // id="7", posEqual is 2, so Substring(4, 1) gives 7.
                    string value = attr.Substring(posEqual + 2, attr.Length - (posEqual + 3));

                    // A repeated attribute name overwrites the earlier value.
                    node.Attributes[name] = value;
                }
            }
            catch (Exception ex)
            {
                // The error is reported but not rethrown, so Parse continues with a partly filled
                // node.
                onError?.Invoke($"Error while parsing node {node.Value}", ex);
            }

            return node;
        }
    }
}
