/*
 * Fills the slideshow table from the media descriptor under the content directory. Nodes are
 * handled in document order: each slideshow element starts a new entry, and each slide element
 * that follows is appended to the most recent one.
 */
using game.common;
using game.ui;
using game.util;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using sound = game.sound;
using timer = game.timer;
using xml = game.xml;
using static game.util.MathUtils;

namespace game.video
{
    public class SlideshowParser
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(SlideshowParser));
        private readonly string _descriptorPath = "{0}/data/media";

        public void Parse(Dictionary<string, Slideshow> slideshows)
        {
            // Example: a content directory of Content gives Content/data/media.
            string path = string.Format(_descriptorPath, SettingsGlobal.ContentDirectory);

            Logger.Info(" - descriptor path : {0}", path);

            Slideshow currentSlideshow = null;

            try
            {
                Action<xml.Xmlnode> elementDelegate = node =>
                {
                    if (node.Name == "slideshow")
                    {
                        string name = node.GetAttribute("name");
                        string audio = node.GetAttribute("audio");
                        Color backgroundColor = node.GetColorAttribute("background_color");
                        Slideshow slideshow = new Slideshow(audio, backgroundColor);
                        currentSlideshow = slideshow;
                        // Names are lowercased to match lookups, and a repeated name replaces the
                        // earlier slideshow.
                        slideshows[name.ToLowerInvariant()] = slideshow;
                        Logger.Debug(" - listed slideshow : {0}", name.ToLowerInvariant());
                    }
                    else if (node.Name == "slide")
                    {
                        string end_time = node.GetAttribute("end_time");
                        string image = node.GetAttribute("image");
                        string text = node.GetAttribute("text");
                        // end_time is converted to an integer end time for the slide. The image
                        // and text attributes pass to the slide unchanged.
                        Slide slide = new Slide(currentSlideshow, GetIntFromTime(end_time), image, text);
                        currentSlideshow.Slides.Add(slide);
                    }
                };

                // Parser failures are logged with their message.
                Action<string, Exception> failureDelegate = (s, exception) => Logger.Error(exception, s);

                // Any exception that escapes the parse is swallowed, and slideshows added before
                // it stay in the table.
                xml.XmlParser.Parse(path, elementDelegate, null, failureDelegate);
            }
            catch (Exception)
            {
            }
        }
    }
}
