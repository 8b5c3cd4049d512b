/*
 * Loads nine-patch descriptors from an XML file under the content directory into one shared map
 * keyed by ninepatch id. ParseNinepatches walks the nodes in order. Each ninepatch node creates an
 * entry bound to a texture from TextureManager and becomes the current one, and later insets and
 * sourceInsets nodes fill in its values. LoadAllNinepatches must run after parsing to cut each
 * entry's nine sub-textures, and GetNinepatchData then hands entries out by id.
 */
using game.logger;
using game.xml;

namespace game.ninepatch
{
    using texture;
    using common;
    using System.Collections.Generic;
    public class NinepatchManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(NinepatchManager));
        public static readonly string DescriptorPath = "{0}/data/ninepatch";

        private readonly string NINEPATCH = "ninepatch";

        private readonly string TEXTURE = "texture";
        private readonly string ID = "id";
        private readonly string INSETS = "insets";
        private readonly string SOURCE_INSETS = "sourceInsets";
        private readonly string TOP = "top";
        private readonly string BOTTOM = "bottom";
        private readonly string LEFT = "left";
        private readonly string RIGHT = "right";
 
        /// <summary>
        /// Builds the one instance on first access to Instance; the constructor is private, so no
        /// other instance can exist.
        /// </summary>
        private static readonly System.Lazy<NinepatchManager> Lazy = new System.Lazy<NinepatchManager>(() =>
                                                                                                            new NinepatchManager());
        private Dictionary<string, NinepatchData> _ninepatchMap;

        public static NinepatchManager Instance => NinepatchManager.Lazy.Value;

        private NinepatchManager()
        {
            _ninepatchMap = new Dictionary<string, NinepatchData>();
        }

        public void ParseNinepatches()
        {
            Logger.Info("Parsing ninepatches descriptor");

            try
            {
                // {0} is replaced by SettingsGlobal.ContentDirectory.
                string text = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
                Logger.Info(" - descriptor path : {0}", text);
                // Shared across callback calls: it holds the most recent ninepatch entry, so the
                // inset nodes that follow know which entry to fill.
                NinepatchData currentData = null;
                XmlParser.Parse(text, delegate(Xmlnode node)
                {
                    if (node.Name == NINEPATCH)
                    {
                        try
                        {
                            string textureId = node.GetAttribute(TEXTURE);
                            string ninepatchId = node.GetAttribute(ID);
                            Logger.Debug("- ninepatch [{0}] starting", ninepatchId);
                            currentData = new NinepatchData(ninepatchId, TextureManager.Instance.GetTexture(textureId));
                            // A repeated id replaces the earlier entry.
                            _ninepatchMap[ninepatchId] = currentData;
                        }
                        catch (System.Exception e)
                        {
                            // The failure is logged and the node skipped; currentData keeps its
                            // earlier value.
                            Logger.Error(e, "Error while parsing ninepatch descriptor on node {0} [{1}]", node.Name, node.Value);
                        }
                    }
                    else if (node.Name == INSETS)
                    {
                        // This branch and the next rely on a ninepatch node having come first and
                        // set currentData. Each side is read with 0 passed as the fallback.
                        currentData.InsetBottom = node.GetIntAttribute(BOTTOM, 0);
                        currentData.InsetLeft = node.GetIntAttribute(LEFT, 0);
                        currentData.InsetRight = node.GetIntAttribute(RIGHT, 0);
                        currentData.InsetTop = node.GetIntAttribute(TOP, 0);
                    }
                    else if (node.Name == SOURCE_INSETS)
                    {
                        currentData.SourceInsetBottom = node.GetIntAttribute(BOTTOM, 0);
                        currentData.SourceInsetLeft = node.GetIntAttribute(LEFT, 0);
                        currentData.SourceInsetRight = node.GetIntAttribute(RIGHT, 0);
                        currentData.SourceInsetTop = node.GetIntAttribute(TOP, 0);

                    }
                }, null, delegate(string s, System.Exception exception)
 {
     Logger.Error(exception, s);
 });

                Logger.Info("Parsing ninepatches descriptor - done");
            }
            catch (System.Exception e)
            {
                // Errors from reading the descriptor as a whole are logged, not rethrown, so the
                // map may be left partly filled.
                Logger.Error(e, "Error while parsing ninepatches descriptor");
            }
        }

        /// <summary>
        /// Cuts sub-textures for every stored entry. Entries added after this call have none until
        /// it runs again.
        /// </summary>
        public void LoadAllNinepatches()
        {
            foreach (NinepatchData ninepatchData in _ninepatchMap.Values)
            {
                ninepatchData.ComputeTextures();
            }
        }

        public NinepatchData GetNinepatchData(string name)
        {
            // Uses the dictionary indexer, so an unknown name throws KeyNotFoundException.
            return _ninepatchMap[name];
        }

    }
}
