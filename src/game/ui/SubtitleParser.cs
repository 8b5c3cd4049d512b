/*
 * Reads a subtitle XML descriptor with XmlSaxParser and appends one Subtitle to the caller's list
 * for every node named "subtitle", turning its time_start and time_end attributes into integers
 * with MathUtils.GetIntFromTime.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.util;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class SubtitleParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SubtitleParser));

        /// <summary>
        /// Appends to the given list without clearing it; a missing file only logs a warning and
        /// leaves the list unchanged.
        /// </summary>
        public void Parse(List<Subtitle> subtitles, string subtitleDescriptorPath)
        {
            Logger.Info(" - descriptor path : {0}", subtitleDescriptorPath);
            if (FileUtil.FileExists(subtitleDescriptorPath))
            {
                try
                {
                    Action<Xmlnode> nodeAction = delegate(Xmlnode node)
                    {
                        
                        // Nodes with any other name are skipped.
                        if (node.Name == "subtitle")
                        {
                            string timeStart = node.GetAttribute("time_start");
                            string timeEnd = node.GetAttribute("time_end");
                            string text = node.GetAttribute("text");
                            
                            Subtitle subtitle = new Subtitle(MathUtils.GetIntFromTime(timeStart),
                                MathUtils.GetIntFromTime(timeEnd),
                                text);
                            subtitles.Add(subtitle);
                        }
                    };

                    // Errors the parser reports go to onError and are logged; a thrown exception
                    // is caught below, and subtitles added before it stay in the list.
                    XmlSaxParser.Parse(
                        TitleContainer.OpenStream(subtitleDescriptorPath),
                        nodeAction, onError: delegate (string s, Exception exception) {
                            Logger.Error(exception, s);
                        });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while parsing subtitle descriptor");
                }
            }
            else
            {
                Logger.Warn("Descriptor not existing at specified path");
            }
        }
    }
}
