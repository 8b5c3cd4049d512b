/*
 * MineState is the base for all mine states. Each state has a light color; on entry and on exit it
 * clears the collision buffers, and on entry it also starts LightFx fading toward its color, with
 * an end callback that sets the light to that color. TestDetect fills collidingObjects and reports
 * whether anything was found. Subclasses call it from OnUpdate and clear collidingObjects
 * afterward.
 */
using System.Collections.Generic;
using game.component;
using game.fsm.core;
using game.interactive;
using game.logger;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor.mine
{
    public class MineState : State
    {
        /// <summary>
        /// These buffers are reused across calls. TestDetect clears collidingObjects only in hero
        /// mode, so in the other mode the entries add up until a caller or OnEntry/OnExit clears
        /// them.
        /// </summary>
        protected List<InteractiveObject> collidingObjects = new List<InteractiveObject>();
        protected List<Zones> collidingZones = new List<Zones>();
        /// <summary>
        /// Black is the default; the detect, warn and exploding states replace it in their
        /// constructors.
        /// </summary>
        protected Color color = Color.Black;

        protected MineStatic Parent => ((MineStateMachine) StateMachine).Parent;

        public MineState(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }
        
        public override bool OnEntry(IState previousState)
        {
            Logger.Debug("Entering " + GetType());
            
            collidingObjects.Clear();
            collidingZones.Clear();
            
            Parent.LightFx.Color2 = color;
            Parent.LightFx.Init();
            Parent.LightFx.On = true;
            // The end callback reads this state's color field when the fade completes.
            Parent.LightFx.EndCallback = result => { result.Light.Color = color; };
            return base.OnEntry(previousState);
        }

        public override bool OnExit(IState nextState)
        {
            Logger.Debug("Exiting " + GetType());
            
            collidingObjects.Clear();
            collidingZones.Clear();
            
            return base.OnExit(nextState);
        }

        /// <summary>
        /// TestDetect checks only the first zone of the given set against the hero when onlyHero is
        /// true; otherwise it checks every enabled Being, except mines, whose zones intersect the
        /// set. onlyFirst stops the non-hero scan at the first match. An empty zone set adds
        /// nothing, and the result then depends only on what is already in collidingObjects.
        /// </summary>
        protected bool TestDetect(Zones zones, bool onlyHero, bool onlyFirst)
        {
            if (zones.Count > 0)
            {
                if (onlyHero)
                {
                    collidingObjects.Clear();
                    Hero hero = InteractivesComponent.Instance.GetHero(true);
                    // To be detected the hero must be alive and have a zone, and must not be
                    // sneaking unless it is crawling.
                    if (hero.Zones.Count > 0 && hero.Alive && (!hero.IsSneaking() || hero.Crawling) &&
                        zones[0].IntersectZone(0, 0, hero.Zones[0]))
                    {
                        collidingObjects.Add(InteractivesComponent.Instance.GetHero(true).InteractiveObject);
                    }
                }
                else
                {
                    // Candidate zones are gathered into collidingZones first, and each one is then
                    // confirmed with a full Zones.Intersect test.
                    InteractivesComponent.Instance.FilterCollidingOccupiedZoneOfActor(zones, 0, 0, collidingZones, true, false, false);

                    int count = collidingZones.Count;
                    for (int z = 0; z < count; z++)
                    {
                        Zones collidingZone = collidingZones[z];
                        if (Zones.Intersect(zones, 0, 0, collidingZone, 0, 0))
                        {
                            Actor actor = collidingZone.ParentActor;
                            if (actor != null)
                            {
                                InteractiveObject objectInteractive = actor.InteractiveObject;
                                // Only enabled Beings count, and other mines are excluded, so
                                // mines never detect one another.
                                if (objectInteractive.Enabled && actor is Being && !(actor is MineStatic))
                                {
                                    collidingObjects.Add(objectInteractive);
                                    if (onlyFirst) break;
                                }
                            }
                        }
                    }
                }
            }
            return collidingObjects.Count > 0;
        }
    }
}
