/*
 * The exploding state owns one explosion sprite, created hidden on the mine's grid when the state
 * is built. On entry it shows the warn pack, places and starts the explosion animation, and plays
 * the boom sound. On the first update where the animation reaches frame 1, it detects every
 * enabled Being in the detect zone once: the hero is pushed away from the zone center, loses 24
 * life, spills blood and gets a hit change, and the explode callback fires for each detected
 * actor. When the animation ends, the light fades to black and, if this state is still active, the
 * mine returns to IDLE after Timer milliseconds.
 */
using System;
using game.component;
using game.fsm.core;
using game.fsm.move.being;
using game.interactive;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.actor.mine
{
    public class MineStateExploding : MineState
    {
        private readonly AnimatedOrientedSprite explosion;
        private bool testFlag;

        protected int timer = 500;

        public MineStateExploding(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
            color = new Color(255, 51, 51);

            // The constructor reads PackExploding and ParentGrid from the mine, so both must
            // already be set when the state machine is built.
            explosion = new AnimatedOrientedSprite(Parent.X, Parent.Y, Parent.Z, 150);
            explosion.SetTexturePack(Parent.PackExploding);
            explosion.Animate = false;
            explosion.Loop = false;
            TileLayerComponent.Instance.AddSprite(Parent.ParentGrid, explosion);
            explosion.Visible = false;
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.SetTexturePack(Parent.PackWarn);

            // Resetting the flag lets each explosion apply its effects exactly once.
            testFlag = false;

            explosion.AnimationDoneCallback = () =>
            {
                Parent.LightFx.Color2 = Color.Black;
                Parent.LightFx.Init();
                Parent.LightFx.On = true;
                Parent.LightFx.EndCallback = result => { result.Light.Color = Color.Black; };

                explosion.ResetStopAnimation();
                explosion.Visible = false;
                // If the machine has left this state before the animation ends (for example
                // through DEACTIVATE), the return to idle is skipped.
                if (IsActive)
                {
                    Parent.SetTexturePack(Parent.PackIdle);
                    TimerComponent.Instance.AddTimedCallback(timer, () => StateMachine.TriggerTransition(MineTransitions.IDLE));
                }
            };
            
            explosion.SetPosition(Parent.X, Parent.Y);
            explosion.Visible = true;
            explosion.Animate = true;
            explosion.Update(0);
            
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("mine boom"), Parent, Parent.Id, 0, null);
            
            return base.OnEntry(previousState);
        }

        /// <summary>
        /// Timer is the delay in milliseconds between the end of the animation and the IDLE
        /// transition; it defaults to 500.
        /// </summary>
        public int Timer
        {
            get => timer;
            set => timer = value;
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (!testFlag && explosion.CurrentFrame == 1)
            {
                testFlag = true;
                // Passing false for onlyFirst collects every Being in the blast, not just the
                // first.
                if (TestDetect(Parent.zonesDetect, false, false))
                {
                    for (int i = 0; i < collidingObjects.Count; i++)
                    {
                        InteractiveObject objectInteractive = collidingObjects[i];
                        // Only the hero is pushed and damaged; other Beings only reach the explode
                        // callback below.
                        if (objectInteractive.Actor is Hero)
                        {
                            MovableType momentum = objectInteractive.MovableMomentum;
                            MovableType weight = objectInteractive.MovableWeight;
                            // A Being's momentum and weight are forced to MEDIUM here, replacing
                            // the values read just above.
                            if (objectInteractive.Actor is Being)
                            {
                                momentum = MovableType.MEDIUM;
                                weight = MovableType.MEDIUM;
                            }
                            
                            if (!Equals(weight, MovableType.NONE))
                            {
                                int x1 = Parent.zonesDetect[0].CenterX;
                                int y1 = Parent.zonesDetect[0].CenterY;
                                int x2 = objectInteractive.Actor.Zones[0].CenterX;
                                int y2 = objectInteractive.Actor.Zones[0].CenterY;
                                
                                // The push angle runs from the detect-zone center to the actor's
                                // zone center. For example, a mine at (0,0) and a hero at (10,10)
                                // give π/4.
                                float radian = (float)Math.Atan2(y2 - y1, x2 - x1);
                                AngleMoveVector angleMoveVector = new AngleMoveVector();
                                angleMoveVector.Radian = radian;
                                // The push speed falls as weight rises, and the slow factor falls
                                // as momentum rises; the push lasts 500 ms.
                                angleMoveVector.Speed = 0.5f/weight.Weight;
                                angleMoveVector.SlowFactor = (float)(0.001/momentum.Momentum);
                                angleMoveVector.Duration = 500;
                                objectInteractive.Actor.MoveVectors.Add(angleMoveVector);

                                if (objectInteractive.Actor is Hero hero)
                                {
                                    hero.ChangeLife(Parent, -24);
                                    new BloodSpill(hero, Orientation.CalculateOrientation((int) Parent.XOrientation, (int) Parent.YOrientation, (int) hero.X, (int)hero.Y));
                                    hero.ActorStateMachine.TriggerChange(new HitChange(hero, 200));
                                }
                            }
                        }
                        // The callback fires for every detected actor, whether it is the hero or
                        // not.
                        Parent.OnExplodeCallback?.Invoke(Parent, objectInteractive.Actor);
                    }
                }
                collidingObjects.Clear();
            }
            return base.OnUpdate(elapsedMilliseconds);
        }
    }
}
