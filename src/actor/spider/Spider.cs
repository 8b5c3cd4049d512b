/*
 * A foe armed with Claws that lays mines. On its first update it takes every MineStatic among the
 * interactive objects, disables it and gives it a single circle zone. Those zones become drop
 * zones, each with an empty mine list. Its walk-around state targets either a random tile or a
 * drop zone centre. While walking to a target or warned, touching a drop zone that has no tracked
 * mine plants one there. Planted mines are enabled at 1 s and switched on at 2 s. They hurt the
 * spider if it sets one off, and drop out of tracking when deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using game.actor.mine;
using game.component;
using game.fight.weapon;
using game.fsm.behaviour;
using game.fsm.core;
using game.interaction.evnt.being;
using game.interactive;
using game.logger;
using game.sound;
using game.sprite;
using game.texture;
using game.tile;
using game.timer;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor.spider
{
    public class Spider : Foe
    {
        private readonly List<MineStatic> _mines = new List<MineStatic>();
        private List<Zones> _dropZones;
        private Dictionary<Zones, List<MineStatic>> _minesPerZones;
        private Zones _currentMineZones;
        private int _chanceToWalkToMineDropZone = 60;

        private bool _firstUpdateFlag = true;
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Spider));
        
        public Spider(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            Weapon = new Claws(this);
        }
        
        public override bool AfterInit()
        {
            if (BehaviourStateMachine.Watch != null)
            {
                // The field of vision is set only when a watch exists.
                BehaviourStateMachine.Watch.SetFieldOfVision(new int[] 
                    { 
                        3, 3, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 
                    }, 9);
            }
            
            if (BehaviourStateMachine.StateBaseWalk is BehaviourStateWalkAround stateBaseWalk)
            {
                stateBaseWalk.ComputeTargetLambda = () =>
                {
                    bool possible = false;
                    int targetX = 0;
                    int targetY = 0;
                        
                    // The loop has no attempt limit and repeats until TestIfPositionPossible
                    // accepts a tile.
                    while (!possible)
                    {
                        // A higher _chanceToWalkToMineDropZone sends more walks to a drop zone. It
                        // starts at 60 and drops to 15 once the spider plants any mine.
                        if (RandomUtil.Random(100) > _chanceToWalkToMineDropZone)
                        {
                            // A random tile is taken from offsets starting at tile 7 horizontally
                            // and tile 8 vertically.
                            targetX = RandomUtil.Random(25) + 7;
                            targetY = RandomUtil.Random(21) + 8;
                        }
                        else
                        {
                            Zones zones = _dropZones[RandomUtil.Random(_dropZones.Count)];
                            // A drop zone's pixel centre is divided by 32 to get a tile. For
                            // example, a centre of (400, 300) gives tile (12, 9).
                            targetX = zones[0].CenterX / 32;
                            targetY = zones[0].CenterY / 32;
                        }
                            
                        possible = TestIfPositionPossible(targetX, targetY);
                    }
                        
                    stateBaseWalk.StateWalkTarget.SetTargetTile(targetX, targetY);
                    // Triggering TARGET right after setting the tile makes the machine switch to
                    // walking toward it.
                    BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TARGET);
                };
            }
            
            return base.AfterInit();
        }

        private void InitMines()
        {
            List<MineStatic> mines = InteractivesComponent.Instance
                .InteractiveObjects
                .Select(o => o.Actor)
                .OfType<MineStatic>()
                .ToList();

            mines.ForEach(mine =>
            {
                mine.Enabled = false;
                mine.Zones.Clear();
                // Each pre-placed mine keeps its position but loses its zones; one CircleZone(0,
                // 0, 12, 8) replaces them. These mines stay disabled and only serve as drop zones.
                mine.Zones.Add(new CircleZone(0, 0, 12, 8));
            });

            // The drop zones are the mines' own Zones objects. Each one is also a key in
            // _minesPerZones, starting with an empty list.
            _dropZones = mines.Select(mine => mine.Zones).ToList();
            _minesPerZones = new Dictionary<Zones, List<MineStatic>>(_dropZones.Count);
            
            _dropZones.ForEach(zones =>
            {
                _minesPerZones[zones] = new List<MineStatic>();
            });
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (_firstUpdateFlag)
            {
                Logger.Debug("Spider first update init");
                _firstUpdateFlag = false;
                // InitMines runs once, on the first update and before the base update. Until then
                // _dropZones and _minesPerZones are null.
                InitMines();
            }
            
            base.Update(elapsedMilliseconds);

            if (behaviourStateMachine.CurrentState is  BehaviourStateWalkTarget || behaviourStateMachine.CurrentState is BehaviourStateSpotWarned)
            {
                Zones zones = null;

                // The loop keeps the first drop zone the spider's zones collide with. zones is
                // reset after each miss, so null after the loop means no collision.
                for (int i = 0; i < _dropZones.Count; i++)
                {
                    zones = _dropZones[i];
                    
                    if (Game.DrawDebug)
                    {
                        zones.VisualDebug(0, 0, false, Color.Orange);
                    }
                    
                    if (Zones.IsZonesColliding(Zones, 0, 0, zones, 0, 0))
                    {
                        break;
                    }
                    
                    zones = null;
                }

                if (zones != null)
                {
                    _currentMineZones = zones;
                    
                    if (_minesPerZones[_currentMineZones].Count == 0)
                    {
                        // A mine is planted only when that drop zone has no tracked mine, 8 pixels
                        // above the spider's centre. Because _currentMineZones is set, PlantMine
                        // records the new mine under that zone, so the next frame does not plant
                        // again.
                        PlantMine(Zones[0].CenterX, Zones[0].CenterY - 8, false);
                    }
                }
                else
                {
                    _currentMineZones = null;
                }
            }
        }

        public override game.texture.TexturePack WalkingTexturePack
        {
            get
            {
                // Every read of the walking pack also sets Loop and a LoopCount of -1 as a side
                // effect.
                Loop = true;
                LoopCount = -1;
                return base.WalkingTexturePack;
            }
            set => base.WalkingTexturePack = value;
        }

        public game.texture.TexturePack PlantMineTexturePack => TexturePackManager.Instance.GetTexturePack("spider_plant");
        public override game.texture.TexturePack HitTexturePack => TexturePackManager.Instance.GetTexturePack("spider_hit");
        public override game.texture.TexturePack DeadTexturePack => StillTexturePack;

        public void PlantMine(MineStatic mine)
        {
            // _currentMineZones is set only for the call, so the new mine is recorded under the
            // given mine's zones. Planting is silent.
            _currentMineZones = mine.Zones;
            PlantMine(_currentMineZones[0].CenterX, _currentMineZones[0].CenterY, true);
            _currentMineZones = null;
        }
        
        public void PlantMine(int positionX, int positionY, bool silent)
        {
            Logger.Debug("Planting Mine");
            // This drop is permanent. After any plant, walk targets favour random tiles.
            _chanceToWalkToMineDropZone = 15;
            
            // The id includes the current total milliseconds. The mine is created at the spider's
            // tile and moved to the given pixel position below.
            MineStatic mine = new MineStatic("mine_spider_" + GameTimer.TotalMilliseconds, TileX, TileY);
            mine.InteractiveObject = new InteractiveObject(mine);
            
            TileGrid tileLayerSprite = ParentLayer.GroundDetailsGrid;
            TileLayerComponent.Instance.AddSprite(tileLayerSprite, mine);
            TileLayerComponent.Instance.InitTile(tileLayerSprite, mine);
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(mine, true);
            InteractivesComponent.Instance.AddInteractive(mine.InteractiveObject);
            InteractivesComponent.Instance.InitInteractive(mine.InteractiveObject);
            
            // The mine is placed, its tile position is initialised from the resulting TileX and
            // TileY, it is placed again, and its zones are built at the final position.
            mine.SetPosition(positionX, positionY, true);
            mine.InitTilePosition(mine.TileX, mine.TileY);
            mine.SetPosition(positionX, positionY);
            mine.InitZones();
            
            mine.Enabled = false;
            mine.On = false;

            //instantiation start
            TimerComponent.Instance.AddTimedCallback(1000, () =>
            {
                mine.Enabled = true;
            });
            
            
            //idle
            TimerComponent.Instance.AddTimedCallback(2000, () =>
            {
                mine.On = true;
            });
      
            
            
            
            mine.OnExplodeCallback = (mineStatic, actor) =>
            {
                // Only an explosion set off by the spider itself hurts it: blood spills opposite
                // its facing, a 1000 ms hit change starts, and ON_DAMAGE resolves with the mine as
                // source.
                if (actor == this)
                {
                    new BloodSpill(this, CurrentOrientation.GetOpposedOrientation());
                    ActorStateMachine.TriggerChange(new game.fsm.move.being.HitChange(this, 1000));
                    InteractiveObject.GetEventForType(BeingEventType.ON_DAMAGE).Resolve(mine, actor);
                }
            };

            mine.OnDeactivatedCallback = (mineStatic) =>
            {
                // On deactivation the mine is removed from _mines and from every zone's list. Its
                // drop zone is then empty and can receive a new mine.
                _mines.Remove(mineStatic);
                
                foreach (Zones zone in _minesPerZones.Keys)
                {
                    _minesPerZones[zone].Remove(mineStatic);
                }
            };

            // This sets the exploding state's timer on the mine's own state machine to 2000.
            mine.MineStateMachine.StateExploding.Timer = 2000;
            
            _mines.Add(mine);

            if (_currentMineZones != null)
            {
                _minesPerZones[_currentMineZones].Add(mine);
            }
           
            // The plant animation starts on the spider's actor machine. The plant sound plays only
            // when silent is false.
            ActorStateMachine.TriggerChange(new PlantMineSpiderChange(this, mine));

            if (!silent)
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("spider plant"), this);
            }
        }
        
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                // Disabling stops the walking sound and all sounds on this sprite before the base
                // state changes. The null check covers an actor machine that does not exist yet.
                if (!value && ActorStateMachine != null)
                {
                    ActorStateMachine.StopWalkingSound();
                    SoundMusicComponent.Instance.Stop(this);
                }
                base.Enabled = value;
            }
        }
        
        public List<MineStatic> Mines => _mines;
    }
}
