/*
 * Migrates saves from an older storage layout into the current compact save format. CheckMigration
 * checks the old "res/db" folder and the new "saves" folder to decide whether migration is due. It
 * then runs an external Migration program, which is expected to leave an export.dat file, and
 * decodes that file (Base64, then a repeating-key XOR, then UTF-8) into XML. ImportSaves walks
 * that XML with a SAX-style parser: the open-element callback builds one CompactPojo per state
 * element, and the close-element callback serializes and writes it. Local variables captured by
 * both callbacks track the current state, actor map, actor and behaviour, so the import depends on
 * the order in which elements nest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using game.logger;
using game.persistence;
using game.persistence.compact;
using game.persistence.pojo;
using game.storage;
using game.video;
using game.xml;
using Convert = System.Convert;

namespace game
{

    /// <summary>
    /// Holds no instance state. Each call works with paths relative to the process working
    /// directory and with the shared StorageManager and CutsceneComponent singletons.
    /// </summary>
    public class MigrationSaves
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MigrationSaves));
        
        /// <summary>
        /// Check if a migration should be done.
        /// </summary>
        /// <param name="forceMigration">
        /// if true, do not execute the migration procees and imports the file export.dat.
        /// If false, executes the migration process from old to new save system. The export.dat file is imported then only if the migration process is ok and the new save system is empty. 
        /// </param>
        /// <returns>
        /// True if data has been imported from export.dat file. False otherwise.
        /// </returns>
        public bool CheckMigration(bool forceMigration = false)
        {
            Logger.Info("Checking migration ...");
            // Any exception thrown below, including a Base64 format error or an exception escaping
            // the XML import, lands in the outer catch and makes the method return false.
            try
            {
                // Check old save system exists and is not empty
                if (!forceMigration)
                {
                    // Relative paths resolve against the working directory, so res/db, saves,
                    // export.dat and the Migration binary must all sit under it. Only top-level
                    // files are counted, so a res/db holding only subfolders is treated as empty.
                    if (!Directory.Exists("res/db") || Directory.GetFiles("res/db").Length == 0)
                    {
                        Logger.Info("Old save path is not existing or empty. Exiting.");
                        return false;
                    }
                    Logger.Info("Old save path is existing and is not empty.");

                    // Check new save system exists and is empty of states
                    if (Directory.Exists("saves"))
                    {
                        // A file counts as a new-style save if its name starts with SAVE_PREFIX or
                        // equals SAVE_FILE. Either kind stops the migration before the external
                        // program runs or anything is written.
                        var statesCount = Directory.GetFiles("saves", CompactPersistenceManager.SAVE_PREFIX+ "*").Length;
                        var continueCount = Directory.GetFiles("saves", CompactPersistenceManager.SAVE_FILE).Length;
                        if (statesCount + continueCount > 0)
                        {
                            Logger.Info("New save path is existing and is not empty of saves ({0} files). Exiting", statesCount + continueCount);
                            return false;
                        }
                        Logger.Info("New save path is existing and is empty of relevant files.");
                    }
                    else
                    {
                        Logger.Info("New save path is not existing");
                    }

                    // Execute the migration process
                    var exitCode = 0;
                    if (PcNativeManager.IsWindows() || PcNativeManager.IsLinux())
                    {

                        // The child process runs in the current directory and gets that
                        // directory's absolute path as its only argument. The path is wrapped in
                        // double quotes, so a path such as C:\My Game stays one argument.
                        var start = new ProcessStartInfo();
                        start.WorkingDirectory = Path.GetFullPath(".");
                        start.CreateNoWindow = true;
                        start.UseShellExecute = false;
                        start.FileName = PcNativeManager.IsWindows()? "Migration.exe" : "Migration";
                        start.Arguments = string.Format("\"{0}\"", Path.GetFullPath("."));
                        start.WindowStyle = ProcessWindowStyle.Hidden;
                        // Output redirection requires UseShellExecute to be false. It is set so
                        // the child's output can be relayed line by line below.
                        start.RedirectStandardOutput = true;
                        try
                        {
                            Logger.Info("Starting migration process : {0} {1}", start.FileName, start.Arguments);
                            using (var process = Process.Start(start))
                            {
                                // Output is drained until end of stream before WaitForExit,
                                // because waiting first could block if the child fills the pipe
                                // buffer. Each line is echoed to the console with an indent, not
                                // to the logger.
                                while (!process.StandardOutput.EndOfStream)
                                {
                                    Console.Out.WriteLine("      > " + process.StandardOutput.ReadLine());
                                }
                                process.WaitForExit();
                                // ExitCode is only valid once WaitForExit has returned.
                                exitCode = process.ExitCode;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure to start the program, for example when the executable is
                            // absent, is mapped to exit code 1, so the check below rejects it like
                            // a failing process.
                            Logger.Error(e, "Error with migration process");
                            exitCode = 1;
                        }
                    }

                    // A non-zero exit code stops here, before export.dat is read, so an export
                    // file left over from an earlier run is not imported after a failed migration.
                    if (exitCode != 0)
                    {
                        Logger.Error("Process result is not 0 : {0}. Exiting", exitCode);
                        return false;
                    }
                }
                else
                {
                    // The forced path skips both folder checks and the external process, and
                    // relies on export.dat already being present.
                    Logger.Info("Importing export.dat is forced");
                }
                
                // Taking export.dat and parse it
                if (!File.Exists("export.dat"))
                {
                    Logger.Warn("Export file is not existing. Exiting");
                    return false;
                }
                
                Logger.Info("Reading export file");
                // The whole file must be Base64 text. Convert.FromBase64String throws a
                // FormatException on anything else, and the outer catch turns that into false.
                var exportFileData = File.ReadAllText("export.dat");
                
                Logger.Info("Analyzing export file");
                // The decoded bytes are combined with the key characters by Xor below. Only then
                // are they read as UTF-8 text.
                var bytes = Xor(Convert.FromBase64String(exportFileData), "EXPORT_KEY_PLACEHOLDER");
                var xmlString = Encoding.UTF8.GetString(bytes);
                Logger.Info("Export data is {0} chars long", xmlString.Length);

                // A wrong key or a damaged file would almost certainly not produce text that
                // begins with an XML declaration or the root element. In that case the import is
                // refused before ImportSaves writes any save.
                if (!xmlString.StartsWith("<?xml") && !xmlString.StartsWith("<root"))
                {
                    Logger.Error("Export data content corrupted. Exiting");
                    return false;
                }
                
                // Importing data from export.dat file.-
                using (var stream = GenerateStreamFromString(xmlString))
                {
                    // The stream only lives for the duration of the import. It is disposed as soon
                    // as ImportSaves returns.
                    ImportSaves(stream);
                }
                
                // Reaching this point means ImportSaves returned. Parse errors handed to its error
                // callback are only logged there, so success here does not by itself show that
                // every state was written.
                Logger.Info("//////////////////////////////");
                Logger.Info("Import data done successfully.");
                Logger.Info("//////////////////////////////");
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while migrating");
            }

            // Reached only after the catch block, because every other path returns explicitly
            // above.
            return false;
        }

        /// <summary>
        /// Turns the export XML into compact saves. The first lambda handles element starts, the
        /// second element ends, and the third parse errors. The locals declared below are shared by
        /// all three and act as cursors into the current save, actor list, actor and behaviour.
        /// Several start handlers use these cursors directly, so the XML must place state_map,
        /// music, ambient, var, item and actors_map inside a state, and actor inside actors_map.
        /// </summary>
        private void ImportSaves(Stream stream)
        {
            CompactPojo? currentSavePojo = null;
            Records<ActorPojos> currentActorRecords = null;
            Records<ItemPojo> currentInventoryRecords = null;
            Records<string> currentVariableRecords = null;

            ActorPojos currentActorPojos = null;
            ActorPojo currentActorPojo = null;
            BehaviourPojo currentBehaviourPojo = null;
            XmlSaxParser.Parse(stream, 
                (xmlnode) =>
                {
                    if (xmlnode.Name == "state")
                    {
                        // Each state gets fresh record collections, so actors, items and variables
                        // from one state never carry into the next. They are serialized into the
                        // pojo only when the matching state end element arrives.
                        currentActorRecords = new Records<ActorPojos>();
                        currentInventoryRecords = new Records<ItemPojo>();
                        currentVariableRecords = new Records<string>();
                        currentSavePojo = new CompactPojo
                        {
                            StoryId = xmlnode.GetAttribute("story_id"),
                            Name = xmlnode.GetAttribute("name"),
                            Date = xmlnode.GetLongAttribute("date", 0),
                            Map = xmlnode.GetAttribute("map"),
                            GameId = xmlnode.GetAttribute("game_id"),
                            TimePlayed = xmlnode.GetLongAttribute("time_played", 0)
                        };
                        // The old STATE_ prefix is swapped for SAVE_PREFIX; for example, STATE_3
                        // becomes SAVE_PREFIX followed by 3. This renamed value is also the
                        // storage key the end handler writes under, which is the prefix the
                        // new-folder check in CheckMigration searches for.
                        currentSavePojo.Name = currentSavePojo.Name.Replace("STATE_", CompactPersistenceManager.SAVE_PREFIX);
                        Logger.Info("Reading state : {0}", currentSavePojo.Name);
                        return;
                    }

                    // Map & musics
                    if (xmlnode.Name == "state_map")
                    {
                        // A new MapPojo is created for each state_map. The music and ambient
                        // handlers below write into it, so they must come after state_map within
                        // the same state.
                        currentSavePojo.MapPojo = new MapPojo
                        {
                            Name = xmlnode.GetAttribute("name"),
                            GlobalLightColor = xmlnode.GetAttribute("global_light_color"),
                            GlobalLightOn = xmlnode.GetBoolAttribute("global_light_on", false),
                            BackgroundColor = xmlnode.GetAttribute("background_color"),
                            CameraBoundariesLeft = xmlnode.GetIntAttribute("camera_boundaries_left", 0),
                            CameraBoundariesRight = xmlnode.GetIntAttribute("camera_boundaries_right", 0),
                            CameraBoundariesTop = xmlnode.GetIntAttribute("camera_boundaries_top", 0),
                            CameraBoundariesBottom = xmlnode.GetIntAttribute("camera_boundaries_bottom", 0),
                        };
                        return;
                    }

                    // The two music elements fill two fixed slots on the map. A repeated music_1
                    // or music_2 replaces that slot's earlier value.
                    if (xmlnode.Name == "music_1")
                    {
                        currentSavePojo.MapPojo.MusicPojo1 = new MusicPojo
                        {
                            Name = xmlnode.GetAttribute("name"),
                            Channel = xmlnode.GetAttribute("channel"),
                            Volume = xmlnode.GetFloatAttribute("volume", 0),
                            Loop = xmlnode.GetBoolAttribute("loop", false)
                        };
                        return;
                    }

                    if (xmlnode.Name == "music_2")
                    {
                        currentSavePojo.MapPojo.MusicPojo2 = new MusicPojo
                        {
                            Name = xmlnode.GetAttribute("name"),
                            Channel = xmlnode.GetAttribute("channel"),
                            Volume = xmlnode.GetFloatAttribute("volume", 0),
                            Loop = xmlnode.GetBoolAttribute("loop", false)
                        };
                        return;
                    }

                    if (xmlnode.Name == "ambient_1")
                    {
                        // Unlike MusicPojo, whose Loop is read as a boolean, AmbientPojo reads
                        // loop as an integer with 0 as the fallback.
                        currentSavePojo.MapPojo.AmbientPojo1 = new AmbientPojo()
                        {
                            Name = xmlnode.GetAttribute("name"),
                            Source = xmlnode.GetAttribute("source"),
                            Channel = xmlnode.GetAttribute("channel"),
                            MaxVolume = xmlnode.GetFloatAttribute("max_volume", 0),
                            MaxRadius = xmlnode.GetIntAttribute("max_radius", 0),
                            MinRadius = xmlnode.GetIntAttribute("min_radius", 0),
                            Loop = xmlnode.GetIntAttribute("loop", 0)
                        };
                        return;
                    }

                    if (xmlnode.Name == "ambient_2")
                    {
                        currentSavePojo.MapPojo.AmbientPojo2 = new AmbientPojo()
                        {
                            Name = xmlnode.GetAttribute("name"),
                            Source = xmlnode.GetAttribute("source"),
                            Channel = xmlnode.GetAttribute("channel"),
                            MaxVolume = xmlnode.GetFloatAttribute("max_volume", 0),
                            MaxRadius = xmlnode.GetIntAttribute("max_radius", 0),
                            MinRadius = xmlnode.GetIntAttribute("min_radius", 0),
                            Loop = xmlnode.GetIntAttribute("loop", 0)
                        };
                        return;
                    }

                    // A variable whose name is empty or whitespace, or which has no value
                    // attribute, is dropped. An empty value string is kept. Kept variables are
                    // stored under their name through the records indexer.
                    if (xmlnode.Name == "var")
                    {
                        var varName = xmlnode.GetAttribute("name");
                        var varValue = xmlnode.GetAttribute("value");
                        if (!string.IsNullOrWhiteSpace(varName) && varValue != null)
                        {
                            currentVariableRecords[varName] = varValue;
                        }
                        return;
                    }

                    // Items are stored in the inventory records keyed by their name attribute,
                    // with 0 passed as the fallback for quantity and first instance time.
                    if (xmlnode.Name == "item")
                    {
                        var currentItem = new ItemPojo
                        {
                            Name = xmlnode.GetAttribute("name"),
                            Quantity = xmlnode.GetIntAttribute("quantity", 0),
                            ExtraValue1 = xmlnode.GetAttribute("extra_1"),
                            ExtraValue2 = xmlnode.GetAttribute("extra_2"),
                            ExtraValue3 = xmlnode.GetAttribute("extra_3")
                        };
                        currentItem.FirstInstanceTime = xmlnode.GetLongAttribute("first_instance_time", 0);
                        currentInventoryRecords[currentItem.Name] = currentItem;
                        return;
                    }

                    // Each actors_map creates a new actor list and registers it under the map name
                    // straight away. Actors added later therefore appear in the records without a
                    // second assignment. The list stays the target until the actors_map end
                    // element clears it.
                    if (xmlnode.Name == "actors_map")
                    {
                        var mapName = xmlnode.GetAttribute("name");
                        currentActorPojos = new ActorPojos();
                        currentActorRecords[mapName] = currentActorPojos;
                        return;
                    }

                    if (xmlnode.Name == "actor")
                    {

                        // The type attribute picks the concrete pojo class. A missing or unknown
                        // value falls back to a plain ActorPojo, which keeps the common fields but
                        // drops every subclass-only attribute.
                        var actorType = xmlnode.GetAttribute("type");
                        switch (actorType)
                        {
                            case "BeingPojo":
                                currentActorPojo = new BeingPojo();
                                break;
                            case "HeroPojo":
                                currentActorPojo = new HeroPojo();
                                break;
                            case "ContentContainerPojo":
                                currentActorPojo = new ContentContainerPojo();
                                break;
                            case "GlowstickPojo":
                                currentActorPojo = new GlowstickPojo();
                                break;
                            default:
                                currentActorPojo = new ActorPojo();
                                break;
                        }
                        currentActorPojo.Id = xmlnode.GetAttribute("id");
                        currentActorPojo.State = xmlnode.GetAttribute("state");
                        currentActorPojo.MovableWeight = xmlnode.GetAttribute("movable_weight");
                        currentActorPojo.MovableMomentum = xmlnode.GetAttribute("movable_momentum");
                        currentActorPojo.Solid = xmlnode.GetIntAttribute("solid", 0);
                        currentActorPojo.Opaque = xmlnode.GetBoolAttribute("opaque", false);
                        currentActorPojo.Animated = xmlnode.GetBoolAttribute("animated", false);
                        currentActorPojo.Icon = xmlnode.GetAttribute("icon");
                        currentActorPojo.TileX = xmlnode.GetIntAttribute("tile_x", 0);
                        currentActorPojo.TileY = xmlnode.GetIntAttribute("tile_y", 0);
                        currentActorPojo.X = xmlnode.GetFloatAttribute("x", 0);
                        currentActorPojo.Y = xmlnode.GetFloatAttribute("y", 0);
                        currentActorPojo.XOrientation = xmlnode.GetIntAttribute("x_orientation", 0);
                        currentActorPojo.YOrientation = xmlnode.GetIntAttribute("y_orientation", 0);
                        currentActorPojo.WalkSpeed = xmlnode.GetIntAttribute("walk_speed", 0);
                        currentActorPojo.Visible = xmlnode.GetBoolAttribute("visible", false);
                        currentActorPojo.Enabled = xmlnode.GetBoolAttribute("enabled", false);
                        currentActorPojo.Texture = xmlnode.GetAttribute("texture");
                        currentActorPojo.TileLayer = xmlnode.GetAttribute("tile_layer");
                        currentActorPojo.TileGrid = xmlnode.GetAttribute("tile_grid");
                        // Each type test is a separate if rather than an else-if. An instance that
                        // matches more than one pattern therefore receives every matching group of
                        // attributes.
                        if (currentActorPojo is BeingPojo currentBeingPojo)
                        {
                            currentBeingPojo.Alive = xmlnode.GetBoolAttribute("alive", false);
                            currentBeingPojo.Health = xmlnode.GetIntAttribute("health", 0);
                            currentBeingPojo.Resistance = xmlnode.GetFloatAttribute("resistance", 0);
                            currentBeingPojo.WalkingSound = xmlnode.GetAttribute("walking_sound");
                        }
                        
                        if (currentActorPojo is HeroPojo currentHeroPojo)
                        {
                            currentHeroPojo.RunningSound = xmlnode.GetAttribute("running_sound");
                            currentHeroPojo.TexturePackType = xmlnode.GetAttribute("texture_pack_type");
                            currentHeroPojo.TexturePackOption = xmlnode.GetAttribute("texture_pack_option");
                            currentHeroPojo.EquipedItem = xmlnode.GetAttribute("equiped_item");
                            currentHeroPojo.GlowstickColor = xmlnode.GetAttribute("glowstick_color");
                            currentHeroPojo.GlowstickColorHistory = new List<string>();
                            // The colour history is one attribute joined with '|'. For example,
                            // "red|blue" becomes two entries, while an empty attribute yields a
                            // single empty-string entry, because Split returns one element.
                            foreach (var s in xmlnode.GetAttribute("glowstick_color_history").Split('|'))
                            {
                                currentHeroPojo.GlowstickColorHistory.Add(s);
                            }
                        }
                    
                        if (currentActorPojo is ContentContainerPojo currentContainerPojo)
                        {
                            currentContainerPojo.Locked = xmlnode.GetBoolAttribute("locked", false);
                        }

                        if (currentActorPojo is GlowstickPojo currentGlowstickPojo)
                        {
                            currentGlowstickPojo.Color = xmlnode.GetAttribute("color");
                        }
                        
                        // The actor joins the list opened by the enclosing actors_map. It also
                        // stays the current actor, so later behaviour and container_item elements
                        // attach to it until the actor end element.
                        currentActorPojos.Add(currentActorPojo);
                        
                        return;
                    }

                    if (xmlnode.Name == "behaviour")
                    {
                        // A behaviour is attached only to beings. Otherwise the behaviour cursor
                        // keeps the null set by the previous behaviour end element, so any walk
                        // inside this element is skipped with its own warning.
                        if (currentActorPojo is BeingPojo currentBeingPojo)
                        {
                            currentBehaviourPojo = new BehaviourPojo
                            {
                                MoodType = xmlnode.GetAttribute("mood_type"),
                                SightType = xmlnode.GetAttribute("sight_type"),
                                SpeedType = xmlnode.GetAttribute("speed_type")
                            };
                            currentBeingPojo.Behaviour = currentBehaviourPojo;
                        }
                        else
                        {
                            Logger.Warn("Entering behaviour node but current actor is not a being");
                        }
                        return;
                    }

                    if (xmlnode.Name == "walk")
                    {
                        if(currentBehaviourPojo != null) { 
                            string walkType = xmlnode.GetAttribute("type");
                            WalkPojo currentWalkPojo;
                            // An unknown walk type is logged and replaced by WalkStillPojo, so a
                            // behaviour that reaches this point always ends up with a walk.
                            switch (walkType)
                            {
                                case "WalkAroundPojo":
                                    currentWalkPojo = new WalkAroundPojo();
                                    break;
                                case "WalkInputPojo":
                                    currentWalkPojo = new WalkInputPojo();
                                    break;
                                case "WalkLookPojo":
                                    currentWalkPojo = new WalkLookPojo();
                                    break;
                                case "WalkPathPojo":
                                    currentWalkPojo = new WalkPathPojo();
                                    break;
                                case "WalkRandomPojo":
                                    currentWalkPojo = new WalkRandomPojo();
                                    break;
                                case "WalkStillPojo":
                                    currentWalkPojo = new WalkStillPojo();
                                    break;
                                default:
                                    Logger.Error("Bad walk type");
                                    currentWalkPojo = new WalkStillPojo();
                                    break;

                            } 
                            // WalkAroundPojo and WalkRandomPojo read the same three timing
                            // attributes. WalkInputPojo and WalkStillPojo take no extra attributes
                            // here.
                            if (currentWalkPojo is WalkAroundPojo  walkAroundPojo)
                            {
                                walkAroundPojo.WalkArea = xmlnode.GetIntAttribute("walk_area", 0);
                                walkAroundPojo.WalkTime = xmlnode.GetIntAttribute("walk_time", 0);
                                walkAroundPojo.WaitTime = xmlnode.GetIntAttribute("wait_time", 0);
                            }
                            if (currentWalkPojo is WalkLookPojo walkLookPojo)
                            {
                                walkLookPojo.LookTarget = xmlnode.GetAttribute("look_target");
                                walkLookPojo.SeeThrough = xmlnode.GetBoolAttribute("see_through", false);
                            }
                            if (currentWalkPojo is WalkPathPojo walkPathPojo)
                            {
                                // Target paths are stored joined with '-'. For example, "a-b-c"
                                // gives three entries and an empty attribute gives one empty
                                // entry.
                                walkPathPojo.TargetPaths = xmlnode.GetAttribute("target_paths").Split('-');
                            }
                            if (currentWalkPojo is WalkRandomPojo walkRandomPojo)
                            {
                                walkRandomPojo.WalkArea = xmlnode.GetIntAttribute("walk_area", 0);
                                walkRandomPojo.WalkTime = xmlnode.GetIntAttribute("walk_time", 0);
                                walkRandomPojo.WaitTime = xmlnode.GetIntAttribute("wait_time", 0);
                            }
                            currentBehaviourPojo.WalkPojo = currentWalkPojo;

                        }
                        else
                        {
                            Logger.Warn("Entering walk node but current behaviour is null");
                        }
                        
                        return;
                    }

                    if (xmlnode.Name == "container_item")
                    {
                        // Items are appended only when the current actor is a container. An item
                        // element after the actor has closed finds a null cursor and is logged
                        // instead of being attached to the previous actor.
                        if (currentActorPojo is ContentContainerPojo currentContainerPojo)
                        {
                            currentContainerPojo.Items.Add(new ContentItemPojo()
                            {
                                Itemtype= xmlnode.GetAttribute("type"),
                                Quantity= xmlnode.GetIntAttribute("quantity", 0)
                            });
                        }
                        else
                        {
                            Logger.Warn("Entering content item node but current actor is not a container node");
                        }
                        
                        return;
                    }

                    if (xmlnode.Name == "video")
                    {
                        var anId = xmlnode.GetAttribute("id");
                        // The Contains check keeps ids unique in the shared watched list, so a
                        // video that is already known, or that repeats in the export, is added
                        // once.
                        if (!CutsceneComponent.Instance.WatchedVideos.Contains(anId))
                        {
                            CutsceneComponent.Instance.WatchedVideos.Add(anId);
                        }

                        return;
                    }
                    

                },
                (xmlnode) =>
                {
                    // The three record collections are serialized into byte arrays on the pojo
                    // first. Only then is the pojo itself serialized and written. This order
                    // matters because the pojo must already carry the nested data when it is
                    // serialized.
                    if (xmlnode.Name == "state")
                    {
                        Logger.Info("Saving state : {0}", currentSavePojo.Name);
                        
                        using (var memoryStream = new MemoryStream())
                        {
                            Logger.Debug("Writing Actors data");
                            PersistenceManager.Serialize(memoryStream, currentActorRecords);
                            // MemoryStream.ToArray copies the whole buffer regardless of the
                            // stream's position, so no rewind is needed before reading it.
                            var bytes = memoryStream.ToArray();
                            currentSavePojo.ActorsData = bytes;
                        }
                        
                        using (var memoryStream = new MemoryStream())
                        {
                            Logger.Debug("Writing Items data");
                            PersistenceManager.Serialize(memoryStream, currentInventoryRecords);
                            var bytes = memoryStream.ToArray();
                            currentSavePojo.ItemsData = bytes;
                        }

                        using (var memoryStream = new MemoryStream())
                        {
                            Logger.Debug("Writing Vars data");
                            PersistenceManager.Serialize(memoryStream, currentVariableRecords);
                            var bytes = memoryStream.ToArray();
                            currentSavePojo.VariablesData = bytes;
                        }

                        using (var memoryStream = new MemoryStream())
                        {
                            Logger.Debug("Writing Save data");
                            Logger.Trace("-serializing and saving pojo");
                            PersistenceManager.Serialize(memoryStream, currentSavePojo);
                            // The save is written under its renamed Name through the shared
                            // StorageManager.
                            StorageManager.Instance.WriteBytes(currentSavePojo.Name, memoryStream.ToArray());
                            Logger.Trace("-written pojo");
                        }
                        

                        Logger.Info("Saved state : {0}", currentSavePojo.Name);

                        // The cursors are cleared so nothing from this save can be reused by the
                        // next state. The next state element recreates them.
                        currentSavePojo = null;
                        currentActorRecords = null;
                        currentInventoryRecords = null;
                        currentVariableRecords = null;
                        return;
                    }
                    if (xmlnode.Name == "actors_map")
                    {
                        // Clearing the list means an actor element outside any actors_map cannot
                        // be added to a previous map's list.
                        currentActorPojos = null;
                        return;
                    }
                    if (xmlnode.Name == "actor")
                    {
                        // With the actor cursor cleared, a later behaviour or container_item
                        // outside an actor logs a warning instead of modifying the previous actor.
                        currentActorPojo = null;
                        return;
                    } 
                    if (xmlnode.Name == "behaviour")
                    {
                        // With the behaviour cursor cleared, a walk outside a behaviour logs a
                        // warning instead of replacing the previous behaviour's walk.
                        currentBehaviourPojo = null;
                        return;
                    }
                    // Watched videos are saved once, when the enclosing videos element closes and
                    // all its video children have been merged.
                    if (xmlnode.Name == "videos")
                    {
                        Logger.Info("Saving videos");
                        CutsceneComponent.Instance.SaveWatchedVideos();
                        Logger.Info("Saved videos");
                        return;
                    }

                }, 
                (s, exception) =>
                {
                    // Errors are logged with the parser's message and exception and are not
                    // rethrown here. CheckMigration's outer catch only sees an error if the parser
                    // itself throws.
                    Logger.Error("Unexpected parsing error");
                    Logger.Error(exception, s);
                });
        }
        
        /// <summary>
        /// Combines each byte with the key character at the same index modulo the key length, so
        /// the key repeats; with a 3-character key, index 3 uses key[0] again. The result is
        /// truncated to its low 8 bits. Because XOR is its own inverse, the same function both
        /// encodes and decodes. An empty input returns an empty array.
        /// </summary>
        static byte[] Xor(byte[] text, string key)
        {
            var result = new byte[text.Length];
            for (var i = 0; i < text.Length; i++)
            {
                result[i] = (byte)(text[i] ^ key[i % key.Length]);
            }
            return result;
        }

        /// <summary>
        /// Writes the string through a StreamWriter, which uses UTF-8 without a byte order mark by
        /// default, then rewinds so the parser reads from the start. The writer is flushed but not
        /// disposed, because disposing it would also close the MemoryStream. The caller owns the
        /// returned stream.
        /// </summary>
        private static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
