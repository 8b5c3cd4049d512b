/*
 * A flying foe that carries its own green light, can always move, and hurts the hero by zone
 * overlap instead of through the normal reach check. The Behaviour setter attaches two listeners
 * to the behaviour state machine. The walk listener moves the walk state's base tile to the fly's
 * current tile when the fly returns from checking around. The check listener triggers a timeout on
 * every update of the checking state. BehaviourFlag decides when a listener re-anchors. Update
 * counts Timer down and, once it reaches zero, damages an overlapping hero who is not sneaking and
 * restarts the cooldown from HIT_TIMER.
 */
using Microsoft.Xna.Framework;
using game.util;
using game.texture;
using game.light;
using game.component;
using game.fsm.behaviour;
using game.fsm.core;
using game.interaction.behaviour;
using game.sprite;

namespace game.actor
{
    public class Fly : Foe
    {
        /// <summary>
        /// When Off, the walk listener re-anchors the walk base tile on return from check-around;
        /// when On, only the check listener's entry logic applies.
        /// </summary>
        public Flag BehaviourFlag = new Flag(false);
        /// <summary>
        /// Milliseconds left before the fly may hurt the hero again; 0 means it is ready to hit.
        /// </summary>
        public int Timer;
        /// <summary>
        /// Cooldown in milliseconds loaded into Timer after each hit.
        /// </summary>
        public int HIT_TIMER = 500;

        public Fly(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {

            Light light = new Light(this);
            this.Lights.Add(light);
            LightComponent.Instance.AddLight(light);

            Texture lightTexture = TextureManager.Instance.GetTexture("round_2x2");
            light.Color = new Color(38, 127, 00);
            light.HorizontalAlignCenter = true;
            light.VerticalAlignMiddle = true;
            light.Id = "light_" + this.Id;
            // The light takes the size of the round texture and is centred on the fly by the two
            // align flags.
            light.Width = lightTexture.Width;
            light.Height = lightTexture.Height;
            light.On = true;
            light.Texture = lightTexture;
        }

        public override Behaviour Behaviour
        {
            get { return base.Behaviour; }
            set
            {
                base.Behaviour = value;
                BehaviourState stateWalk = behaviourStateMachine.StateBaseWalk;
                // The walk state can be null, so its listener is added only when one exists.
                if (stateWalk != null)
                {
                    stateWalk.StateListeners.Add(new InnerWalkStateListener(stateWalk, this));
                }

                BehaviourState stateCheck = behaviourStateMachine.StateChecking;
                // Only a check-around checking state gets the listener; other checking state types
                // are left unhooked.
                if (stateCheck is BehaviourStateCheckAround)
                {
                    ((BehaviourStateCheckAround)stateCheck).StateListeners.Add(
                        new InnerCheckStateListener(stateCheck, this));
                }

                base.InteractiveObject.SetSolid(new int[] { 4 });
            }
        }

        public override bool AfterInit()
        {
            if (BehaviourStateMachine.Watch != null)
            {
                BehaviourStateMachine.Watch.SetFieldOfVision(new int[] { 0, 1, 1, 2 }, 2);
            }

            return base.AfterInit();
        }

        /// <summary>
        /// Movement is never blocked for the fly, whatever the offset.
        /// </summary>
        public override bool IsMovePossible(float offsetX, float offsetY)
        {
            return true;
        }

        /// <summary>
        /// The reach check always fails, so the fly never targets a being this way; damage comes
        /// only from the zone overlap in Update.
        /// </summary>
        public override bool IsBeingInReach(Being targetBeing, OrientationType orientation)
        {
            return false;
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            if (Enabled)
            {
                // The countdown is clamped at zero so the hit check below can fire in the same
                // update. For example, Timer 120 with 200 ms elapsed gives -80, which becomes 0.
                if (Timer > 0)
                {
                    Timer -= elapsedMilliseconds;
                    if (Timer < 0)
                    {
                        Timer = 0;
                    }
                }

                if (Timer == 0)
                {
                    Hero hero = InteractivesComponent.Instance.GetHero(true);

                    // A hit needs a hero who is not sneaking and whose zones overlap the fly's at
                    // zero offset; each hit costs 5 life and blocks further hits for HIT_TIMER ms.
                    if (!hero.IsSneaking() && game.zone.Zones.IsZonesColliding(Zones, 0, 0, hero.Zones, 0, 0))
                    {
                        hero.ChangeLife(this, -5, null);
                        Timer = this.HIT_TIMER;
                    }
                }
            }
        }

        /// <summary>
        /// The hit and dead looks both reuse the still texture pack.
        /// </summary>
        public override TexturePack HitTexturePack
        {
            get { return this.StillTexturePack; }
        }

        public override TexturePack DeadTexturePack
        {
            get { return this.StillTexturePack; }
        }

        private class InnerWalkStateListener : IStateListener
        {

            private Fly _fly;

            public IState State { get; private set; }

            public InnerWalkStateListener(BehaviourState state, Fly fly)
            {
                State = state;
                _fly = fly;
            }

            public void OnStateInit()
            {
            }

            public bool OnStateUpdate(int elapsedMilliseconds)
            {
                return false;
            }

            public bool OnStateEntry(IState previousState)
            {
                // Only entry from check-around is handled, and it returns true; entry from any
                // other state returns false. Re-anchoring makes the fly wander around the tile
                // where it stopped instead of its earlier base.
                if (previousState is BehaviourStateCheckAround)
                {
                    if (_fly.BehaviourFlag.Off)
                    {
                        if (this.State is BehaviourStateWalkAround)
                        {
                            ((BehaviourStateWalkAround)this.State).BaseTileX = _fly.TileX;
                            ((BehaviourStateWalkAround)this.State).BaseTileY = _fly.TileY;
                        }
                        else if (this.State is BehaviourStateWalkRandom)
                        {
                            ((BehaviourStateWalkRandom)this.State).BaseTileX = _fly.TileX;
                            ((BehaviourStateWalkRandom)this.State).BaseTileY = _fly.TileY;
                        }
                    }

                    return true;
                }

                return false;
            }

            public bool OnStateExit(IState nextState)
            {
                return false;
            }
        }

        private class InnerCheckStateListener : IStateListener
        {

            private Fly _fly;

            public IState State { get; private set; }

            public InnerCheckStateListener(BehaviourState state, Fly fly)
            {
                State = state;
                _fly = fly;
            }

            public void OnStateInit()
            {
            }

            public bool OnStateUpdate(int elapsedMilliseconds)
            {
                // Fires on each update of the checking state, so the fly leaves check-around as
                // soon as the machine handles the timeout.
                _fly.BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
                return false;
            }

            public bool OnStateEntry(IState previousState)
            {
                if (_fly.BehaviourFlag.On)
                {
                    if (this.State is BehaviourStateWalkAround)
                    {
                        ((BehaviourStateWalkAround)this.State).BaseTileX = _fly.TileX;
                        ((BehaviourStateWalkAround)this.State).BaseTileY = _fly.TileY;
                    }
                    else if (this.State is BehaviourStateWalkRandom)
                    {
                        ((BehaviourStateWalkRandom)this.State).BaseTileX = _fly.TileX;
                        ((BehaviourStateWalkRandom)this.State).BaseTileY = _fly.TileY;
                    }
                }

                return false;
            }

            public bool OnStateExit(IState nextState)
            {
                return false;
            }
        }
    }
}
