/*
 * Reads a level descriptor in XML and builds the level from it: the Map with its lighting, camera
 * bounds and zones; tile layers and grids filled with sprites; actors wrapped in interactive
 * objects with lights and effects; and trees of events, conditions, actions, macros and groups.
 * OnEnter and OnExit are handed to XmlParser.Parse as callbacks. They keep shared "current" fields
 * for the layer, grid, tile, actor, light and interaction container. OnEnter narrows these as
 * elements open, and OnExit resets them or walks the container back up to its ParentContainer.
 * Element order matters: level size before layers, map before camera bounds and zones, and an
 * is_actor tile before its actor. After parsing, Parse hands the collected lists to the singleton
 * tile, interactive and sound components.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using game.actor;
using game.actor.mimic;
using game.actor.mine;
using game.actor.spider;
using game.actor.revil;
using game.actor.security;
using game.common;
using game.component;
using game.fx;
using game.interaction.action;
using game.interaction.action.advanced;
using game.interaction.action.media;
using game.interaction.behaviour;
using game.interaction.condition;
using game.interaction.condition.advanced;
using game.interaction.evnt.being;
using game.interaction.evnt.map;
using game.interaction.evnt.tile;
using game.interaction.item;
using game.interactive;
using game.light;
using game.sound;
using game.sprite;
using game.texture;
using game.tile;
using game.xml;
using game.zone;
using game.actor.printer;
using game.expression;
using game.logger;
using game.interaction.evnt;
using game.interaction;

namespace game.level
{
    /// <summary>
    /// Each instance parses one level and keeps per-parse state in its fields, so a new parser is
    /// needed for each level load.
    /// </summary>
    public class LevelParser
    {
        /// <summary>
        /// Shared logger for warnings about missing textures, unknown actions and exceptions caught
        /// during parsing.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger(typeof( LevelParser ));

        /// <summary>
        /// The constants below are the element names compared with node.Name and the attribute keys
        /// read from nodes. Several names do both jobs: Tile, Light and Zone are element names and
        /// also appear among the attribute names.
        /// </summary>
        public static readonly String Layer = "layer";

        public static readonly String Grid = "grid";
        public static readonly String GridMask = "grid-mask";
        public static readonly String GridGroundDetails = "grid-ground-details";
        public static readonly String GridPeople = "grid-people";
        public static readonly String Index = "index";
        public static readonly String DrawOrder = "draw_order";
        public static readonly String Name = "name";
        public static readonly String Texture = "texture";
        public static readonly String Atlas = "atlas";
        public static readonly String Level = "level";
        public static readonly String X = "x";
        public static readonly String Y = "y";
        public static readonly String Tile = "tile";
        public static readonly String Width = "width";
        public static readonly String Height = "height";
        /// <summary>
        /// Marker searched for inside texture names. A tile whose texture name contains it is built
        /// as an AnimatedSprite rather than a plain Sprite.
        /// </summary>
        public static readonly String TileFrame = "_frame";
        public static readonly String TileFrame1 = TileFrame + "1";
        public static readonly String Type = "type";
        public static readonly String TypeSprite = "sprite";
        public static readonly String TypeTile = "tile";
        public static readonly String Group = "group";
        public static readonly String Conditions = "conditions";
        public static readonly String Condition = "condition";
        public static readonly String Operator = "operator";
        public static readonly String Actor = "actor";
        public static readonly String IsActor = "is_actor";
        public static readonly String Id = "id";
        public static readonly String Movable = "movable";
        public static readonly String Permanent = "permanent";
        public static readonly String Solid = "solid";
        public static readonly String Opaque = "opaque";
        public static readonly String Animated = "animated";

        public static readonly String Enabled = "enabled";

        public static readonly String MoveEased = "move_eased";

        public static readonly String Locked = "locked";
        public static readonly String OffsetX = "offset_x";
        public static readonly String OffsetY = "offset_y";
        public static readonly String ReverseX = "reverse_x";
        public static readonly String ReverseY = "reverse_y";
        public static readonly String ActivateIcon = "activate_icon";
        public static readonly String State = "state";
        public static readonly String Visible = "visible";
        public static readonly String Zone = "zone";
        public static readonly String UseZone = "use_zone";
        public static readonly String ActorFxs = "actor_fxs";
        public static readonly String ActorFx = "actor_fx";
        public static readonly String Light = "light";
        public static readonly String LightFx = "light_fx";
        public static readonly String Events = "events";
        public static readonly String Event = "event";
        public static readonly String BeingEvent = "beingevent";
        public static readonly String Content = "content";
        public static readonly String ContentItem = "content_item";
        public static readonly String Behaviours = "behaviours";
        public static readonly String Behaviour = "behaviour";
        public static readonly String Action = "action";
        public static readonly String Map = "map";

        public static readonly String MapEvents = "mapevents";

        public static readonly String MapEvent = "mapevent";
        public static readonly String Macros = "macros";
        public static readonly String Macro = "macro";
        public static readonly String GlobalLightOn = "global_light_on";
        public static readonly String GlobalLightColor = "global_light_color";
        public static readonly String BackgroundColor = "background_color";
        public static readonly String CameraBoundaries = "camera_boundaries";

        private static readonly Dictionary<String, Xmlnode> XmlCache = new Dictionary<String, Xmlnode>();
        /// <summary>
        /// Format string for the descriptor path. Slot 0 is the content directory and slot 1 is the
        /// level name without its extension.
        /// </summary>
        private readonly String _descriptorPath = "{0}/level/{1}";

        /// <summary>
        /// Layers indexed by their index attribute. Gaps are padded with null entries, so consumers
        /// of TileLayers can meet nulls.
        /// </summary>
        private readonly List<TileLayer> _tileLayerList = new List<TileLayer>();
        /// <summary>
        /// Every interactive object created during the parse, the hero included, handed to
        /// InteractivesComponent at the end.
        /// </summary>
        private readonly List<InteractiveObject> _interactives = new List<InteractiveObject>();
        /// <summary>
        /// Goto-label actions collected while parsing so that InteractivesComponent can resolve
        /// labels once the whole level is known.
        /// </summary>
        private readonly List<LabelAction> _labelGotoActions = new List<LabelAction>();
        private readonly List<InteractionGroup> _groups = new List<InteractionGroup>();
        /// <summary>
        /// Elements that matched a container-type name in OnEnter but did not become the current
        /// container. OnExit removes them from this set instead of popping a level, which keeps the
        /// container pointer in step with the XML nesting.
        /// </summary>
        private readonly HashSet<Xmlnode> _nodesWithoutContainer = new HashSet<Xmlnode>();

        /// <summary>
        /// Sound ids from play-sound actions. The set keeps each id only once, and the ids are
        /// loaded in one call after parsing.
        /// </summary>
        private readonly HashSet<String> _soundsToPreload = new HashSet<String>();
        private readonly String _levelName;
        /// <summary>
        /// Interaction node that newly parsed events, conditions, actions and behaviours are
        /// attached to. It moves down on enter and back to ParentContainer on exit.
        /// </summary>
        private InteractionContainer _currentInteractionContainer;
        private InteractiveObject _currentInteractiveObject;
        private Light _currentLight;
        private TileLayer _currentTileLayer;
        private String _maskGridName;
        /// <summary>
        /// Grid names read from the current layer element, used to assign the mask, ground-details
        /// and people roles when grids of that layer are read.
        /// </summary>
        private String _groundDetailsGridName;
        private String _peopleGridName;

        private TileGrid _currentTileGrid;
        /// <summary>
        /// True when the current grid has type "sprite". Tile coordinates in such a grid are pixels
        /// rather than tile indices.
        /// </summary>
        private Boolean _currentTileGridIsFree;
        private Sprite _currentTile;

        private Map _map;
        /// <summary>
        /// Holds the position and texture of a tile marked is_actor until the following actor
        /// element consumes it and builds the real actor. It is set back to null afterwards.
        /// </summary>
        private Sprite _dummyTile;

        /// <summary>
        /// Strips a trailing ".xml" so that the stored level name has no extension. For example,
        /// "intro.xml" becomes "intro". The check is case-sensitive, so "intro.XML" is kept as it
        /// is.
        /// </summary>
        public LevelParser( String levelName )
        {
            if (levelName.EndsWith( ".xml" ))
            {
                levelName = levelName.Substring( 0, levelName.Length - 4 );
            }
            _levelName = levelName;
        }

        /// <summary>
        /// Parses the descriptor and returns the built Map. If no map element was met, the result
        /// is null. Any exception here is logged rather than thrown, so callers get whatever was
        /// built up to that point.
        /// </summary>
        public Map Parse()
        {
            // With a content directory of "Content" and a level named "intro", the path becomes
            // "Content/level/intro". No extension is added back.
            var completeLevelName = String.Format( _descriptorPath, SettingsGlobal.ContentDirectory, _levelName );

            Logger.Info( " - descriptor path : {0}", completeLevelName );

            try
            {
                // The wrappers bind the callbacks to this instance so that all handlers share the
                // parser's current-state fields.
                Action<Xmlnode> onEnter = node => { OnEnter( node ); };

                Action<Xmlnode> onExit = node =>
                {
                    OnExit( node );
                    // After each exit, logs which container type is current, to help follow the
                    // container walk through nested elements.
                    Logger.Trace( "Current Interaction Container is now {0}", _currentInteractionContainer != null ? _currentInteractionContainer.InteractionType : "null!" );
                };

                Action<String, Exception> onError = (s, exception) => Logger.Error( exception, s );

                XmlParser.Parse( completeLevelName, onEnter, onExit, onError );

                // The collected results reach the components only when a TileLayerComponent
                // exists. Without one, the parse still runs and only the Map is returned.
                if (TileLayerComponent.Instance != null)
                {
                    TileLayerComponent.Instance.TileLayers = _tileLayerList;
                    InteractivesComponent.Instance.SetInteractives( _interactives );
                    InteractivesComponent.Instance.GotoLabels = _labelGotoActions;
                    InteractivesComponent.Instance.Groups = _groups;

                    // All sounds referenced by play-sound actions are loaded up front, with no
                    // duplicates because of the HashSet.
                    SoundMusicComponent.Instance.LoadSounds( _soundsToPreload );
                }
            }
            catch (Exception e)
            {
                // Catches failures during the parse call or the hand-off to the components. The
                // method still returns the current _map.
                Logger.Error( e, "Error while parsing level" );
            }

            return _map;
        }

        /// <summary>
        /// Dispatches on the element name. Each matching branch returns at once, so only one branch
        /// runs per element. Names that match nothing are ignored. Failures are caught per element
        /// so the parse can go on.
        /// </summary>
        private void OnEnter( Xmlnode node )
        {
            try
            {
                // The level element sets the grid size in tiles, which later layers and the
                // default camera bounds read. It must therefore come before them.
                if (Level == node.Name)
                {
                    if (TileLayerComponent.Instance != null)
                    {
                        TileLayerComponent.Instance.Height = node.GetIntAttribute( Height, 0 );
                        TileLayerComponent.Instance.Width = node.GetIntAttribute( Width, 0 );
                    }
                }
                else
                {
                    if (Map == node.Name)
                    {
                        // Creating the Map here means that any element using _map (camera bounds,
                        // map events, macros, zones, actor parents) must appear after the map
                        // element opens.
                        _map = new Map( _levelName );
                        var color = node.GetColorAttribute( GlobalLightColor, new Microsoft.Xna.Framework.Color() );
                        var globalLightOn = node.GetBoolAttribute( GlobalLightOn, false );
                        _map.GlobalLightOn = globalLightOn;
                        _map.GlobalLightColor = color;

                        var backgroundColor = node.GetColorAttribute( BackgroundColor, new Microsoft.Xna.Framework.Color() );
                        _map.BackgroundColor = backgroundColor;

                        if (TileLayerComponent.Instance != null)
                        {
                            // Default camera bounds cover the whole level in pixels at 32 per
                            // tile. For example, 40 by 25 tiles gives a 1280 by 800 rectangle at
                            // the origin.
                            _map.CameraBoundaries = new Microsoft.Xna.Framework.Rectangle( 0, 0, TileLayerComponent.Instance.Width * 32, TileLayerComponent.Instance.Height * 32 );
                        }
                        return;
                    }

                    if (CameraBoundaries == node.Name)
                    {
                        // Camera bounds are given in tiles and scaled to pixels. For example, x=2
                        // and width=10 become 64 and 320.
                        var boundX = node.GetIntAttribute( X, 0 ) * 32;
                        var boundY = node.GetIntAttribute( Y, 0 ) * 32;
                        var boundW = node.GetIntAttribute( Width, 0 ) * 32;
                        var boundH = node.GetIntAttribute( Height, 0 ) * 32;
                        _map.CameraBoundaries = new Microsoft.Xna.Framework.Rectangle( boundX, boundY, boundW, boundH );
                        return;
                    }

                    if (MapEvents == node.Name)
                    {
                        // Map events attach directly to the map's event container.
                        _currentInteractionContainer = _map.MapEvents;
                        return;
                    }

                    if (MapEvent == node.Name)
                    {
                        // The type attribute selects the map event. An unknown type yields null,
                        // and the node is recorded so that its exit does not pop the container.
                        var evnt = game.interaction.evnt.map.MapEvent.GetMapEvent( node.GetAttribute( Type, null ) );
                        if (evnt != null)
                        {
                            // The map is assigned before ImportData, so the imported data can
                            // already reach it.
                            evnt.map = _map;
                            evnt.ImportData( node );
                            _currentInteractionContainer.AddInteraction( evnt );
                            // The new event becomes the container, so nested conditions and
                            // actions attach beneath it until its exit.
                            _currentInteractionContainer = evnt;
                        }
                        else
                        {
                            _nodesWithoutContainer.Add( node );
                        }
                        return;
                    }

                    if (Group == node.Name)
                    {
                        // A group is both a container for nested interactions and an entry in the
                        // _groups list handed to InteractivesComponent.
                        var interactionGroup = new InteractionGroup();
                        interactionGroup.ImportData( node );
                        _currentInteractionContainer.AddInteraction( interactionGroup );
                        _currentInteractionContainer = interactionGroup;
                        _groups.Add( interactionGroup );
                        return;
                    }

                    if (Macros == node.Name)
                    {
                        // Macros attach to the map's macro container. Each macro then becomes the
                        // container for its own children.
                        _currentInteractionContainer = _map.Macros;
                        return;
                    }

                    if (Macro == node.Name)
                    {
                        var interactionMacro = new InteractionMacro();
                        interactionMacro.ImportData( node );
                        _currentInteractionContainer.AddInteraction( interactionMacro );
                        _currentInteractionContainer = interactionMacro;
                        return;
                    }

                    // The hero element reuses the hero from InteractivesComponent rather than
                    // creating one. Its existing event list is emptied before this level's events
                    // are added, and it is registered as an interactive for this level.
                    if (Hero.ID == node.Name)
                    {
                        var hero = InteractivesComponent.Instance.GetHero( true );
                        hero.InteractiveObject.Events.Interactions.Clear();
                        _currentTile = hero;
                        _currentInteractiveObject = hero.InteractiveObject;
                        _interactives.Add( hero.InteractiveObject );
                        return;
                    }

                    if (Layer == node.Name) // <layer name="air" index="0">
                    {
                        // The layer is sized from the level dimensions in TileLayerComponent,
                        // which the level element must have set.
                        var tileLayerIndex = node.GetIntAttribute( Index, 0 );

                        _currentTileLayer = new TileLayer( node.GetAttribute( Name, null ),
                            TileLayerComponent.Instance.Width, TileLayerComponent.Instance.Height,
                            tileLayerIndex );

                        // Layers are placed by their index attribute. For example, if the list is
                        // empty and the index is 2, two nulls are added and the layer goes in slot
                        // 2. With three entries and index 1, the existing slot 1 is replaced.
                        if (tileLayerIndex > _tileLayerList.Count - 2)
                        {
                            while (_tileLayerList.Count < tileLayerIndex)
                            {
                                _tileLayerList.Add( null );
                            }
                            _tileLayerList.Add( _currentTileLayer );
                        }
                        else
                        {
                            _tileLayerList[tileLayerIndex] = _currentTileLayer;
                        }

                        // Names of the grids that play the mask, ground-details and people roles
                        // in this layer. They default to "mask", "ground-details" and "people".
                        _maskGridName = node.GetAttribute( GridMask, "mask" );
                        _groundDetailsGridName = node.GetAttribute( GridGroundDetails, "ground-details" );
                        _peopleGridName = node.GetAttribute( GridPeople, "people" );

                        Logger.Debug( "- read Layer {0}", _currentTileLayer.Name );

                        return;
                    }

                    if (Grid == node.Name)
                    {
                        var gridName = node.GetAttribute( Name, null );
                        var gridIndex = node.GetIntAttribute( Index, 0 );

                        // The grid is created inside the current layer, so a grid element outside
                        // a layer fails on the null layer and is logged.
                        _currentTileGrid = _currentTileLayer.AddTileGrid( gridName, gridIndex );
                        _currentTileGrid.DrawOrder = node.GetIntAttribute( DrawOrder, 0 );

                        var typeGrid = node.GetAttribute( Type, null );
                        // Only the exact type "sprite" makes a free-position grid. Any other or
                        // missing type uses tile coordinates.
                        _currentTileGridIsFree = typeGrid != null && typeGrid == TypeSprite;

                        // A grid whose name matches one of the layer's role names is also stored
                        // in that role on the layer.
                        if (gridName == _maskGridName)
                        {
                            _currentTileLayer.MaskGrid = _currentTileGrid;
                        }
                        else if (gridName == _groundDetailsGridName)
                        {
                            _currentTileLayer.GroundDetailsGrid = _currentTileGrid;
                        }
                        else if (gridName == _peopleGridName)
                        {
                            _currentTileLayer.PeopleGrid = _currentTileGrid;
                        }

                        Logger.Debug( "- read Grid {0}", _currentTileGrid.Name );
                        return;
                    }

                    if (Tile == node.Name)
                    {
                        // Textures are looked up by name. A missing attribute or an unknown name
                        // falls back to the "unknown_marker" texture with a warning, so the rest
                        // of the code always gets a texture.
                        var textureAtlas = node.GetAttribute( Texture, null );

                        game.texture.Texture textureAtlasTexture;

                        if (textureAtlas == null)
                        {
                            Logger.Warn( "Texture attribute is null" );
                            textureAtlasTexture = TextureManager.Instance.GetTexture( "unknown_marker" );
                        }
                        else
                        {
                            textureAtlasTexture = TextureManager.Instance.GetTexture( textureAtlas );
                        }

                        if (textureAtlasTexture == null)
                        {
                            Logger.Warn( "Texture not found while importing : {0} ", textureAtlas );
                            textureAtlasTexture = TextureManager.Instance.GetTexture( "unknown_marker" );
                        }

                        Logger.Trace( "- read Tile with texture {0}", textureAtlasTexture.Name );

                        var xInElem = node.GetIntAttribute( X, 0 );
                        var yInElem = node.GetIntAttribute( Y, 0 );

                        // In a sprite grid, x and y are pixels and are turned into tile indices by
                        // integer division. For example, 100 becomes tile 3. In a tile grid they
                        // are used as they are.
                        var x = xInElem / (_currentTileGridIsFree ? 32 : 1);
                        var y = yInElem / (_currentTileGridIsFree ? 32 : 1);

                        var offsetX = node.GetIntAttribute( OffsetX, 0 );
                        var offsetY = node.GetIntAttribute( OffsetY, 0 );
                        var currentTileReverseX = node.GetBoolAttribute( ReverseX, false );
                        var currentTileReverseY = node.GetBoolAttribute( ReverseY, false );

                        var tileIsActor = node.GetBoolAttribute( IsActor, false );

                        // An actor tile is not placed in the grid here. It only records position
                        // and texture in _dummyTile for the actor element that follows.
                        if (tileIsActor)
                        {
                            _dummyTile = new Sprite( x, y, 0, textureAtlasTexture );
                            _dummyTile.SetTile( x, y );
                            // In a sprite grid the dummy keeps the exact pixel position, which the
                            // actor branch copies later.
                            if (_currentTileGridIsFree)
                            {
                                _dummyTile.X = xInElem;
                                _dummyTile.Y = yInElem;
                            }
                        }
                        else
                        {
                            // Zones are attached only when use_zone is true and the texture has
                            // template zones registered in ZoneManager.
                            var textureZone = node.GetBoolAttribute( UseZone, false );

                            if (textureZone)
                            {
                                ZoneManager.Instance.Zones.TryGetValue( textureAtlasTexture, out Zones zones );

                                if (zones != null)
                                {
                                    // The zone set is anchored at the tile's pixel position plus
                                    // the offsets. The Y offset is subtracted. For example, tile
                                    // x=3 with offset_x 4 gives an origin x of 100.
                                    Zones mapZones = new Zones( (_currentTileGridIsFree ? xInElem : x * 32) + offsetX,
                                        (_currentTileGridIsFree ? yInElem : y * 32) - offsetY );
                                    _map.Zones.Add( mapZones );
                                    // Each template zone is copied into the new zone set so that
                                    // every placement owns its own zones. Zone kinds other than
                                    // the four listed are left out.
                                    foreach (var zone in zones)
                                    {
                                        Zone clonedZone = null;
                                        if (zone is TileZone) clonedZone = new TileZone( (TileZone) zone );
                                        else if (zone is SquareZone) clonedZone = new SquareZone( (SquareZone) zone );
                                        else if (zone is CircleZone) clonedZone = new CircleZone( (CircleZone) zone );
                                        else if (zone is TriangleZone) clonedZone = new TriangleZone( (TriangleZone) zone );
                                        if( clonedZone != null )
                                        {
                                            mapZones.Add( clonedZone );
                                        }
                                    }
                                }
                            }

                            // Tiles in the layer's mask grid become MaskTiles. Their type is taken
                            // from the texture name, and their zones are added to the map.
                            if (_currentTileGrid.Name == _maskGridName)
                            {
                                _currentTile = new MaskTile( x, y, _currentTileGrid );
                                ((MaskTile) _currentTile).SetMaskType( textureAtlasTexture.Name );
                                _map.Zones.Add( ((MaskTile) _currentTile).Zones );
                            }
                            else if (textureAtlasTexture != null && textureAtlasTexture.Name.Contains( TileFrame ))
                            {
                                // Texture names containing "_frame" are expanded through
                                // TextureManager into the textures of an animation.
                                _currentTile = new AnimatedSprite( x, y, TextureManager.Instance.GetAnimatedTextures( textureAtlasTexture.Name ), _currentTileGrid, 40 );
                                _currentTile.Texture = textureAtlasTexture;
                            }
                            else
                            {
                                _currentTile = new Sprite( x, y, textureAtlasTexture, _currentTileGrid );
                            }
                            // Offsets are added in pixels. The Y offset is negated, so a positive
                            // offset_y lowers Y.
                            _currentTile.AddX( node.GetFloatAttribute( OffsetX, 0 ) );
                            _currentTile.AddY( -node.GetFloatAttribute( OffsetY, 0 ) );

                            // In a sprite grid the sprite takes the raw pixel position from the
                            // element.
                            if (_currentTileGridIsFree)
                            {
                                _currentTile.X = xInElem;
                                _currentTile.Y = yInElem;
                            }

                            _currentTile.ReverseX = currentTileReverseX;
                            _currentTile.ReverseY = currentTileReverseY;

                            // Z ordering is refreshed after the final position and mirroring are
                            // set.
                            _currentTile.UpdateZOrdering();

                            TileLayerComponent.Instance.AddSprite( _currentTileGrid, _currentTile );
                        }
                        return;
                    }

                    if (Actor == node.Name)
                    {
                        // The actor id is used both for choosing a class (employee boxes) and for
                        // the ids of the sprite and the interactive object.
                        var actorId = node.GetAttribute( Id, null );
                        
                        // An unrecognised type falls back to OBJECT. A missing type attribute
                        // throws on ToUpperInvariant, and the catch at the end of OnEnter logs it
                        // and skips the element.
                        if( !Enum.TryParse( node.GetAttribute( Type, null ).ToUpperInvariant(), out ActorType currentActorType ))
                        {
                            currentActorType = ActorType.OBJECT;
                        }

                        // The class is chosen from the dummy texture's name prefix, so a preceding
                        // is_actor tile is required. Order matters: "foe_security_boss" is tested
                        // before "foe_security_", and "foe_witch_air_" before "foe_witch_".
                        // Several prefixes apply only when the type is CHARACTER.
                        if (_dummyTile.Texture.Name.StartsWith( "foe_mine_01_" ))
                        {
                            _currentTile = new MineStatic( "", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_mine_02_" ))
                        {
                            _currentTile = new MineMoving("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_fly_" ))
                        {
                            _currentTile = new Fly( "", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_spit_" ))
                        {
                            _currentTile = new Spitter("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_spider_" ))
                        {
                            _currentTile = new Spider("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_vomit_" ))
                        {
                            _currentTile = new Vomito("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_dotmatrix_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new Printer("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_cabinet_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new Cabinet("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_cablecam_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new Cablecam("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_security_boss" ))
                        {
                            _currentTile = new SecurityBoss("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_security_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new Security("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_water_spikes_" ))
                        {
                            _currentTile = new Spike("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_witch_air_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new WitchAirduct("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_witch_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new Witch("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "foe_culebra_" ) && ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new Mimic("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "goat_01_" ))
                        {
                            _currentTile = new Goat01( "", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "goat_02_" ))
                        {
                            _currentTile = new Goat02("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "goat_03_" ))
                        {
                            _currentTile = new Goat03("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "employee_box_" ) && actorId != null && actorId.StartsWith( "box_e_" ))
                        {
                            _currentTile = new EmployeeBoxInitiation("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "revil" ))
                        {
                            _currentTile = new Revil("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (_dummyTile.Texture.Name.StartsWith( "diablo" ))
                        {
                            _currentTile = new Diablo("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else if (ActorType.CHARACTER == currentActorType)
                        {
                            _currentTile = new BeingDefault("", _dummyTile.TileX, _dummyTile.TileY );
                        }
                        else
                        {
                            _currentTile = new Actor("", _dummyTile.TileX, _dummyTile.TileY );
                        }

                        // The actor is placed in the current grid and then given the dummy tile's
                        // texture.
                        TileLayerComponent.Instance.AddSprite( _currentTileGrid, _currentTile );
                        _currentTile.Texture = _dummyTile.Texture;

                        InteractiveObject interactiveObject;

                        // The interactive wrapper follows the actor type. Characters can hold
                        // behaviours, containers hold content and a locked flag, and everything
                        // else is a plain InteractiveObject. The casts below need the tile to be
                        // an Actor.
                        if (ActorType.CHARACTER == currentActorType)
                        {
                            interactiveObject = new InteractiveCharacter( (Actor) _currentTile );
                        }
                        else if (ActorType.CONTAINER == currentActorType)
                        {
                            var interactiveContainer = new InteractiveContainer( (Actor) _currentTile );
                            interactiveContainer.Locked = node.GetBoolAttribute( Locked, false );
                            interactiveObject = interactiveContainer;
                        }
                        else
                        {
                            interactiveObject = new InteractiveObject( (Actor) _currentTile );
                        }

                        _currentInteractiveObject = interactiveObject;

                        _interactives.Add( interactiveObject );

                        // Actors belong to the map as their parent container, unlike nested
                        // interactions.
                        interactiveObject.ParentContainer = _map;

                        _currentTile.Id = actorId;
                        _currentInteractiveObject.Id = actorId;

                        var movableValue = node.GetAttribute( Movable, null );
                        // movable holds either two MovableType names joined by '-', for weight and
                        // momentum, or a single value where only "true" means MEDIUM weight. The
                        // momentum is then NONE. A missing attribute throws on Split and the
                        // element is logged and skipped.
                        var movableSplit = movableValue.Split( '-' );
                        if (movableSplit.Length == 2)
                        {
                            _currentInteractiveObject.MovableWeight = MovableType.Get( movableSplit[0] );
                            _currentInteractiveObject.MovableMomentum = MovableType.Get( movableSplit[1] );
                        }
                        else
                        {
                            _currentInteractiveObject.MovableWeight = "true" == movableValue ? MovableType.MEDIUM : MovableType.NONE;
                            _currentInteractiveObject.MovableMomentum = MovableType.NONE;
                        }
                        // Defaults when an attribute is absent: visible, enabled and move_eased
                        // are true. Permanent, opaque and animated are false.
                        _currentInteractiveObject.Visible = node.GetBoolAttribute( Visible, true );
                        _currentInteractiveObject.Permanent = node.GetBoolAttribute( Permanent, false );

                        _currentInteractiveObject.Opaque = node.GetBoolAttribute( Opaque, false );
                        _currentInteractiveObject.State = node.GetAttribute( State, null );

                        _currentInteractiveObject.Animated = node.GetBoolAttribute( Animated, false );

                        ((Actor) _currentTile).Enabled = node.GetBoolAttribute( Enabled, true );
                        _currentInteractiveObject.MoveEased = node.GetBoolAttribute( MoveEased, true );
                        _currentTile.ReverseX = node.GetBoolAttribute( ReverseX, false );
                        _currentTile.ReverseY = node.GetBoolAttribute( ReverseY, false );
                        // solid accepts "true" or "false" in any letter case, or an integer.
                        // Anything else fails in int.Parse, and the exception is logged by the
                        // outer catch.
                        var solidAttribute = node.GetAttribute(Solid, null).ToLowerInvariant();
                        if (bool.TrueString.ToLowerInvariant() == solidAttribute || bool.FalseString.ToLowerInvariant() == solidAttribute)
                        {
                            _currentInteractiveObject.SetSolid( bool.TrueString.ToLowerInvariant() == solidAttribute );
                        }
                        else
                        {
                            _currentInteractiveObject.SetSolid( int.Parse( solidAttribute ) );
                        }

                        ExpressionType activationExpressionType = null;
                        
                        // An activate_icon value that ExpressionType.Get rejects is swallowed,
                        // leaving null for the fallback below.
                        try
                        {
                            activationExpressionType = ExpressionType.Get( node.GetAttribute( ActivateIcon, null ) );
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                        // Default icon by type: CHAT for characters, EYE for containers and HAND
                        // for anything else.
                        if (activationExpressionType == null)
                        {
                            if (ActorType.CHARACTER == currentActorType)
                            {
                                activationExpressionType = ExpressionType.CHAT;
                            }
                            else if (ActorType.CONTAINER == currentActorType)
                            {
                                activationExpressionType = ExpressionType.EYE;
                            }
                            else
                            {
                                activationExpressionType = ExpressionType.HAND;
                            }
                        }

                        _currentInteractiveObject.ActivationExpressionType = activationExpressionType;

                        // In a sprite grid the actor takes the dummy's pixel position, and its
                        // tile indices are derived from it. For example, X 100 gives TileX 3.
                        if (_currentTileGridIsFree)
                        {
                            _currentTile.X = _dummyTile.X;
                            _currentTile.Y = _dummyTile.Y;
                            _currentTile.TileX =(int) (_currentTile.X / 32f);
                            _currentTile.TileY = (int) (_currentTile.Y / 32f);
                        }

                        // Clearing the dummy means each is_actor tile feeds exactly one actor
                        // element.
                        _dummyTile = null;

                        // Actor offsets are applied last and in pixels, with the Y offset negated
                        // as for tiles.
                        _currentTile.AddX( node.GetFloatAttribute( OffsetX, 0 ) );
                        _currentTile.AddY( -node.GetFloatAttribute( OffsetY, 0 ) );
                        return;
                    }

                    if (Zone == node.Name)
                    {
                        // Parsed zones are added to the current actor. An element that ZoneManager
                        // cannot parse (null) is skipped.
                        var zone = ZoneManager.ParseZone( node );
                        if (zone != null)
                        {
                            ((Actor) _currentTile).Zones.Add( zone);
                        }
                        return;
                    }

                    if (ActorFx == node.Name)
                    {
                        // Only effect types that parse as ActorFxType are handled. Attributes are
                        // imported only into a non-null effect, and the effect is added to the
                        // current actor's list.
                        if( Enum.TryParse( node.GetAttribute( Type, null ).ToUpperInvariant(), out ActorFxType actorFxType))
                        {
                            var actorFx = game.fx.ActorFx.GetActorFx( actorFxType, (Actor) _currentTile );
                            if (actorFx != null)
                            {
                                actorFx.ImportAttributes( node );
                            }
                            ((Actor) _currentTile).Fxs.Add( actorFx );
                        }
                        return;
                    }

                    if (Light == node.Name)
                    {
                        // Lights are attached to the current actor and kept in _currentLight so
                        // that nested light_fx elements can find them until the light element
                        // closes.
                        var currentLight = new Light( (Actor) _currentTile );
                        _currentLight = currentLight;

                        var id = node.GetAttribute( Id, null );
                        currentLight.Id = id;
                        // The texture comes from the shape attribute and falls back to
                        // "unknown_marker" when it is absent or not found.
                        var texture = node.GetAttribute( "shape", null );
                        game.texture.Texture textureEntry = null;
                        if (texture == null)
                        {
                            Logger.Warn( "Texture is null" );
                        }
                        else
                        {
                            textureEntry = TextureManager.Instance.GetTexture( texture );
                        }

                        if (textureEntry == null)
                        {
                            Logger.Warn( "Texture not found while importing : " + texture );
                            textureEntry = TextureManager.Instance.GetTexture( "unknown_marker" );
                        }
                        
                        currentLight.Texture = textureEntry;

                        // These attributes are read with literal names rather than the class
                        // constants. Each defaults to zero, false or a default Color when absent.
                        currentLight.Color = node.GetColorAttribute( "color", new Microsoft.Xna.Framework.Color() );
                        currentLight.On = node.GetBoolAttribute( "on", false );
                        currentLight.Width = node.GetIntAttribute( "width", 0 );
                        currentLight.Height = node.GetIntAttribute( "height", 0 );
                        currentLight.LightOffsetX = node.GetIntAttribute( "offsetX", 0 );
                        currentLight.LightOffsetY = node.GetIntAttribute( "offsetY", 0 );

                        // At most one horizontal and one vertical flag are set, and only for an
                        // exact lower-case match. Any other value leaves all three flags of that
                        // axis false.
                        var horizontalAlignementValue = node.GetAttribute( "horizontalAlignement", null );
                        currentLight.HorizontalAlignLeft = "left" == horizontalAlignementValue;
                        currentLight.HorizontalAlignCenter = "center" == horizontalAlignementValue;
                        currentLight.HorizontalAlignRight = "right" == horizontalAlignementValue;

                        var verticalAlignementValue = node.GetAttribute( "verticalAlignement", null );
                        currentLight.VerticalAlignTop = "top" == verticalAlignementValue;
                        currentLight.VerticalAlignMiddle = "middle" == verticalAlignementValue;
                        currentLight.VerticalAlignBottom = "bottom" == verticalAlignementValue;

                        ((Actor) _currentTile).Lights.Add( currentLight );
                        // The light is registered with both its actor and the global
                        // LightComponent.
                        LightComponent.Instance.AddLight( currentLight );
                        return;
                    }

                    if (LightFx == node.Name)
                    {
                        // Light effects attach to the light currently open. They need an enclosing
                        // light element, since _currentLight is null outside one.
                        if( Enum.TryParse(node.GetAttribute( Type, null ).ToUpperInvariant(), out LightFxType lightFxType))
                        {
                            var lightFx = game.light.LightFx.GetLightFx( lightFxType, _currentLight );
                            if (lightFx != null)
                            {
                                lightFx.ImportAttributes( node );
                            }
                            _currentLight.LightFxs.Add( lightFx );
                        }
                        return;
                    }

                    if (Events == node.Name)
                    {
                        // Subsequent events attach to the current interactive object's event
                        // container.
                        _currentInteractionContainer = _currentInteractiveObject.Events;
                        return;
                    }

                    if (Event == node.Name)
                    {
                        // Tile events look up their class from the type attribute and are tied to
                        // the current actor. An unknown type is recorded so that its exit keeps
                        // the container unchanged.
                        var interactionElement = TileEvent.GetTileEvent( node.GetAttribute( Type, null ) );
                        if (interactionElement != null)
                        {
                            interactionElement.ParentActor = (Actor) _currentTile;
                            // Events of this kind also get the map, set before their data is
                            // imported.
                            if (interactionElement is game.interaction.evnt.tile.OnJavaEvent javaEvent)
                            {
                                javaEvent.map = _map;
                            }
                            interactionElement.ImportData( node );
                            _currentInteractionContainer.AddInteraction( interactionElement );
                            _currentInteractionContainer = interactionElement;
                        }
                        else
                        {
                            _nodesWithoutContainer.Add( node );
                        }
                        return;
                    }

                    if (BeingEvent == node.Name)
                    {
                        var interactionElement = game.interaction.evnt.being.BeingEvent.GetBeingEvent( node.GetAttribute( Type, null ) );
                        if (interactionElement != null)
                        {
                            interactionElement.ImportData( node );
                            _currentInteractionContainer.AddInteraction( interactionElement );
                            _currentInteractionContainer = interactionElement;
                        }
                        else
                        {
                            _nodesWithoutContainer.Add( node );
                        }
                        return;
                    }

                    if (Behaviours == node.Name)
                    {
                        // Behaviours only exist on characters, so this cast fails for other object
                        // kinds and the element is logged and skipped.
                        _currentInteractionContainer = ((InteractiveCharacter) _currentInteractiveObject).Behaviours;
                        return;
                    }

                    if (Behaviour == node.Name)
                    {
                        // A behaviour is created only for a known walk type on an actor that is a
                        // Being. It never becomes the container, so the node is always recorded to
                        // stop its exit from popping a level.
                        if( Enum.TryParse( node.GetAttribute( Type, null ).ToUpperInvariant(), out WalkType walkType ) && _currentInteractiveObject.Actor is Being being)
                        {
                            var behaviour = game.interaction.behaviour.Behaviour.GetBehaviour( being, walkType );
                            behaviour.ImportData( node );
                            _currentInteractionContainer.AddInteraction( behaviour );
                        }
                        _nodesWithoutContainer.Add( node );
                        return;
                    }

                    if (Content == node.Name)
                    {
                        // Content entries go into the container object's content list. A content
                        // element under a non-container actor fails the cast and is logged.
                        _currentInteractionContainer = ((InteractiveContainer) _currentInteractiveObject).ContentContainer;
                        return;
                    }

                    if (ContentItem == node.Name)
                    {
                        // Content items are leaves. They are attached but never become the
                        // container, and their exit is not handled.
                        var contentItem = new ContentItem();
                        contentItem.ImportData( node );
                        _currentInteractionContainer.AddInteraction( contentItem );
                        return;
                    }

                    if (Conditions == node.Name)
                    {
                        // A conditions element opens a fresh ConditionContainer, so the conditions
                        // inside it nest under it.
                        var conditionContainer = new ConditionContainer();
                        _currentInteractionContainer.AddInteraction( conditionContainer );
                        _currentInteractionContainer = conditionContainer;
                        return;
                    }

                    if (Condition == node.Name)
                    {
                        var condition = game.interaction.condition.Condition.GetCondition( node.GetAttribute( Type, null ) );
                        if (condition != null)
                        {
                            condition.ImportData( node );
                            // Inside a MultipleCondition, the condition is also kept in its
                            // component list. That list interleaves conditions with the operators
                            // added below.
                            if (_currentInteractionContainer is MultipleCondition multipleCondition)
                            {
                                multipleCondition.ConditionComponents.Add( condition );
                            }
                            _currentInteractionContainer.AddInteraction( condition );
                            // Each condition becomes the container, so actions nested in it run
                            // under that condition.
                            _currentInteractionContainer = condition;
                        }
                        else
                        {
                            _nodesWithoutContainer.Add( node );
                        }
                        return;
                    }

                    if (Operator == node.Name)
                    {
                        // Operators are recorded only in a MultipleCondition's component list and
                        // are otherwise dropped. They never change the container.
                        var conditionOperator = new ConditionOperator( ConditionOperatorType.Get( node.GetAttribute( Type, null )) );
                        if (_currentInteractionContainer is MultipleCondition multipleCondition)
                        {
                            multipleCondition.ConditionComponents.Add( conditionOperator );
                        }
                        return;
                    }

                    if (Action == node.Name)
                    {
                        var actionType = node.GetAttribute( Type, null );
                        // The action class is looked up from the type attribute. An unknown type
                        // gives null and is logged.
                        var interactionAction = InteractionAction.GetAction( actionType );

                        if (interactionAction != null)
                        {
                            interactionAction.ImportData( node );
                            _currentInteractionContainer.AddInteraction( interactionAction );
                            _currentInteractionContainer = interactionAction;

                            // Goto-label actions are gathered for label resolution, and play-sound
                            // actions register their sound id for preloading.
                            if (InteractionActionType.ADVANCED_GOTO_LABEL_ACTION == interactionAction.Type)
                            {
                                _labelGotoActions.Add( (LabelAction) interactionAction );
                            }
                            else if (interactionAction.Type == InteractionActionType.MEDIA_PLAY_SOUND)
                            {
                                _soundsToPreload.Add( ((PlaySound) interactionAction).Id );
                            }
                        }
                        else
                        {
                            Logger.Warn( "Error while parsing an action ( not implemented ) : {0} - {1}", actionType, interactionAction);
                            _nodesWithoutContainer.Add( node );
                        }
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged per element, and the parse continues with the next callback.
                Logger.Error( e, "Unexpected exception during parsing" );
            }
        }

        /// <summary>
        /// Undoes the state that OnEnter set for the closing element. The container walk only works
        /// if every element that pushed a container is popped here exactly once.
        /// </summary>
        private void OnExit( Xmlnode node )
        {
            if (Tile == node.Name || Hero.ID == node.Name)
            {
                // Leaving a tile or the hero clears the current tile. An is_actor tile's
                // _dummyTile is kept for the actor element.
                _currentTile = null;
            }
            else if (Actor == node.Name)
            {
                // Leaving an actor clears both the object and the container, so the next
                // interactions need a fresh events or behaviours element.
                _currentInteractiveObject = null;
                _currentInteractionContainer = null;
            }
            else if (Events == node.Name ||
                     Event == node.Name ||
                     BeingEvent == node.Name ||
                     MapEvents == node.Name ||
                     MapEvent == node.Name ||
                     Behaviours == node.Name ||
                     Behaviour == node.Name ||
                     Content == node.Name ||
                     Conditions == node.Name ||
                     Condition == node.Name ||
                     Action == node.Name ||
                     Macro == node.Name ||
                     Group == node.Name)
            {
                // An element recorded as not having pushed a container is simply removed from the
                // set. Otherwise the pointer returns to the parent of the current container. A
                // null container is left unchanged.
                if (!_nodesWithoutContainer.Remove( node ) && _currentInteractionContainer != null)
                {
                    _currentInteractionContainer = _currentInteractionContainer.ParentContainer;
                }
            }
            else if (Light == node.Name)
            {
                // Leaving a light clears it, so a light_fx element outside a light finds no
                // target.
                _currentLight = null;
            }
        }
    }
}
