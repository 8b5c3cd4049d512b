/*
 * Loads timed scroll entries from an XML descriptor into a list supplied by the caller. Each
 * scroll element yields a Scroll built from its time_start and time_end attributes, converted by
 * MathUtils.GetIntFromTime, and from its text attribute. Entries are appended in document order,
 * and the list is not cleared first.
 */
using System;
using game.logger;
using game.util;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class ScrollerParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ScrollerParser));

        public void Parse(System.Collections.Generic.List<Scroll> scrolls, string scrollDescriptorPath)
        {
            Logger.Info(" - descriptor path : {0}", scrollDescriptorPath);

            // A missing file only logs a warning and leaves the list unchanged. Errors reported by
            // the SAX parser and thrown exceptions are logged, and entries added before a failure
            // stay in the list.
            if (FileUtil.FileExists(scrollDescriptorPath))
            {
                try
                {
                    var body = TitleContainer.OpenStream(scrollDescriptorPath);

                    System.Action<Xmlnode> startNode = (node) =>
                    {
                        if (node.Name == "scroll")
                        {
                            var timeStartText = node.GetAttribute("time_start");
                            var timeEndText = node.GetAttribute("time_end");
                            var text = node.GetAttribute("text");
                            var scroll = new Scroll(MathUtils.GetIntFromTime(timeStartText),
                                MathUtils.GetIntFromTime(timeEndText), text);
                            scrolls.Add(scroll);
                        }
                    };
                    XmlSaxParser.Parse(body, startNode, null, (s, exception) => { Logger.Error(exception, s); });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while parsing scroll descriptor");
                }
            }
            else
            {
                Logger.Warn("Descriptor not existing at specified path");
            }

        }
    }
}
