/*
 * Loads the list of stories from an XML descriptor and starts one by queueing a game action. That
 * action resets interactive components and persisted state, stops audio, hides the UI and loads
 * the story's level at its start position. StartStory also captures the story's before-start and
 * start map events, and the properties that expose them hand each one out once and then clear it.
 * The current story can be picked by id, but only among stories already parsed, so ParseStories
 * has to run before any lookup by id.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.component;
using game.interaction;
using game.interaction.evnt.map;
using game.level;
using game.logger;
using game.persistence;
using game.sound;
using game.text;
using game.ui;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.story
{
    /// <summary>
    /// A story contains the list of level and start positions
    /// </summary>
    public class Story
    {
        /// <summary>
        /// Created empty by both constructors; StartStory looks up its ON_BEFORE_START and ON_START
        /// events.
        /// </summary>
        public readonly InteractionContainer MapEvents;
        
        public string Id;
        public string Label;
        public string Level;
        public int StartX;
        public int StartY;
        public int OffsetStartX;
        public int OffsetStartY;

        public Story()
        {
            MapEvents = new InteractionContainer("Story Events");
        }

        public Story(string id, string level, int startX, int startY, int offsetStartX, int offsetStartY) : this()
        {
            Id = id;
            // The label comes from the text key "story." plus the id; for example, id "intro"
            // reads "story.intro".
            Label = TextManager.Instance.GetText("story."+id);
            Level = level;
            StartX = startX;
            StartY = startY;
            OffsetStartX = offsetStartX;
            OffsetStartY = offsetStartY;
        }
    }
    
    public class StoryManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StoryManager));

        /// <summary>
        /// Format string whose {0} is replaced with SettingsGlobal.ContentDirectory.
        /// </summary>
        public static readonly string DescriptorPath = "{0}/data/stories";

        /// <summary>
        /// Stories in descriptor order; this is the only list the id-based setters search.
        /// </summary>
        private readonly List<Story> _stories;

        private Story _currentStory;

        private string _gameId;
        
        private long _timePlayed;

        /// <summary>
        /// Captured by StartStory and handed out once through the Waiting properties below.
        /// </summary>
        private MapEvent _waitingBeforeStartEvent;
        private MapEvent _waitingStartEvent;
        
        private static readonly Lazy<StoryManager> Lazy = new Lazy<StoryManager>(() => new StoryManager());
        
        public static StoryManager Instance => Lazy.Value;

        public StoryManager()
        {
            _stories = new List<Story>(1);
        }

        public void ParseStories()
        {
            Logger.Info("Parsing ninepatches descriptor");

            var descriptorPath = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", descriptorPath);

            // Only "story" nodes are read. A node whose attributes fail to parse is logged and
            // skipped inside this callback, so it does not stop the other nodes.
            void OnNode(Xmlnode node)
            {
                if (node.Name == "story")
                {
                    try
                    {
                        var id = node.GetAttribute("id");
                        var level = node.GetAttribute("level");
                        var x = node.GetIntAttribute("x");
                        var y = node.GetIntAttribute("y");
                        var offsetX = node.GetIntAttribute("offset_x");
                        var offsetY = node.GetIntAttribute("offset_y");

                        // Each parsed story also becomes the current one, so after parsing, the
                        // last story in the file is current.
                        _currentStory = new Story(id, level, x, y, offsetX, offsetY);

                        _stories.Add(_currentStory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while parsing stories descriptor on node {0} [{1}]", node.Name,
                            node.Value);
                    }
                }
            }

            void OnError(string s, Exception exception)
            {
                Logger.Error(exception, s);
            }

            // Passes a node callback and an error callback; parse errors are only logged.
            XmlParser.Parse(descriptorPath, OnNode, null, OnError);
        }

        /// <summary>
        /// The current story, play time and waiting events are set at once. The reset and level
        /// load are deferred to the game's action queue and run when the game processes that queue.
        /// </summary>
        public void StartStory(Story story)
        {
            _currentStory = story;
            _timePlayed = 0;

            // The events are taken from the story just made current, before the queued action
            // runs.
            _waitingBeforeStartEvent = Map.GetEventForType(CurrentStory.MapEvents, MapEventType.ON_BEFORE_START);
            _waitingStartEvent = Map.GetEventForType(CurrentStory.MapEvents, MapEventType.ON_START);

            ((CommonGame) UiComponent.Instance.Game).QueueAction(() =>
            {
                // Reset components
                InteractivesComponent.Instance.Reset();
                
                PersistenceManager.Instance.ResetCurrentState();

                // Stop sound & music
                SoundMusicComponent.Instance.StopAll(false);
                
                // Close UI
                UiComponent.Instance.HideCurrentComponent();

                LevelComponent.Instance.LoadLevel(
                    story.Level,
                    story.StartX, story.StartY,
                    story.OffsetStartX, story.OffsetStartY, 
                    true,
                    false, 
                    true);
            });
        }

        /// <summary>
        /// A null id clears the current story, while an id not in the list leaves the current story
        /// unchanged. The CurrentStoryId setter does the same search, but it ignores null instead
        /// of clearing.
        /// </summary>
        public void CurrentStorySet(string currentStoryId)
        {
            if (currentStoryId != null)
            {
                foreach (var story in _stories)
                {
                    if (story.Id == currentStoryId)
                    {
                        CurrentStory = story;
                        break;
                    }
                }
            }
            else
            {
                _currentStory = null;
            }
        }

        public string GameId
        {
            get => _gameId;
            set => _gameId = value;
        }

        public Story CurrentStory
        {
            get => _currentStory;
            set => _currentStory = value;
        }

        public string CurrentStoryId
        {
            get => _currentStory?.Id;
            set
            {
                if (value != null)
                {
                    foreach (var story in _stories)
                    {
                        if (story.Id == value)
                        {
                            CurrentStory = story;
                            break;
                        }
                    }
                }
            } 
        }

        public List<Story> Stories => _stories;

        public long TimePlayed
        {
            get => _timePlayed;
            set => _timePlayed = value;
        }

        /// <summary>
        /// Reading returns the stored event and clears it, so a second read gives null until
        /// StartStory runs again.
        /// </summary>
        public MapEvent WaitingStartEvent
        {
            get
            {
                var value = _waitingStartEvent;
                _waitingStartEvent = null;
                
                return value;
            }
        }

        public MapEvent WaitingBeforeStartEvent
        {
            get
            {
                var value = _waitingBeforeStartEvent;
                _waitingBeforeStartEvent = null;
                
                return value;
            }
        }
    }
}
