/*
 * A fixed security camera that only turns: TestMove always refuses, speed is STOP after
 * initialization, and the walking pack is the still pack. While tracking, on an update where
 * LastWatchPollTime is 0, it checks whether a non-sneaking hero's first zone centre lies in any
 * lit security light. If not, it fires TIMEOUT. An inner listener resets the behaviour machine
 * when it would go from tracking to detected. An orientation change is refused when a freshly
 * reset watch already finds something in its detection zone.
 */
using System.Collections.Generic;
using game.component;
using game.fsm.behaviour;
using game.fsm.core;
using game.interaction.behaviour;
using game.sprite;
using game.texture;

namespace game.actor.security
{
    public  class Cablecam : Security
    {
        public Cablecam(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            HeadlightTexturePackName = "foe_cablecam_light";
            SoundName = "Cablecam sound";
        }
        
        public override bool AfterInit()
        {
             // The result of base.AfterInit is ignored, and this method always returns true once
             // the listener is added.
             base.AfterInit();
             
             SpeedType = SpeedType.STOP;

             StateMachineListener<StateMachine> stateMachineListener = new InnerStateListener(this);
             stateMachineListener.Active = true;
             
             BehaviourStateMachine.AddStateMachineListener(stateMachineListener);

             return true;
        }
        
        public override void Update(int elapsedMilliseconds)
        {
            // WalkSpeed is forced to 1.0 on every update, before the base update runs.
            WalkSpeed = 1.0f;
            
            base.Update(elapsedMilliseconds);
            
            //Watch tracker only in last frame
            if (LastWatchPollTime == 0)
            {
                if (BehaviourStateMachine != null && BehaviourStateMachine.CurrentState is BehaviourStateTracking)
                {
                    Hero hero = InteractivesComponent.Instance.GetHero(true);
                    
                    // A sneaking hero is skipped entirely, so sneaking never causes a TIMEOUT from
                    // this check.
                    if (hero != null && !hero.IsSneaking())
                    {
                        bool heroInLight = false;
                        // The loop runs over a snapshot of SecurityLights, so the list itself is
                        // not enumerated.
                        List<SecurityLight> copy = new List<SecurityLight>(SecurityLights);
                        
                        foreach (SecurityLight securityLight in copy)
                        {
                            if (securityLight.On)
                            {
                                // One shared TestTileZone is moved onto each lit light in turn and
                                // used as the hit test. Lights that are off are skipped.
                                TestTileZone.UpdateCoordinates(securityLight.X, securityLight.Y);
                                
                                if (TestTileZone.ContainsPoint(0, 0, hero.Zones[0].CenterX, hero.Zones[0].CenterY)) //Point was triggered
                                {
                                    heroInLight = true;
                                    break;
                                }
                            }
                        }
                        
                        if (!heroInLight)
                        {                            
                            // TIMEOUT fires only when no lit light contains the hero's first zone
                            // centre. A hero inside any light keeps tracking going.
                            BehaviourStateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT); 
                        }
                    }
                }
            }
        }

        //Cablecam don't move
        protected override bool TestMove(float[] move)
        {
            return false;
        }
        
        public override bool SetCurrentOrientation(OrientationType currentOrientation, bool force)
        {
            // The watch check runs only when the orientation actually changes and a watch exists.
            // The reset followed by CheckNow re-evaluates detection before the turn is allowed.
            if (Enabled && CurrentOrientation != currentOrientation && BehaviourStateMachine != null && BehaviourStateMachine.Watch != null)
            {
                BehaviourStateMachine.Watch.Reset();
                BehaviourStateMachine.Watch.CheckNow();
                
                if (BehaviourStateMachine.Watch.IsInDetectZone) //Orientation is to soon after reset, block it
                {
                    // Returning false here skips base.SetCurrentOrientation, so the camera keeps
                    // its current facing.
                    return false;
                }
            }
            
            return base.SetCurrentOrientation(currentOrientation, force);
        }
        
        /// <summary>
        /// This is read-only here. The camera has no settable walking pack.
        /// </summary>
        public override TexturePack WalkingTexturePack => StillTexturePack;  //Cablecam does not move, but keep same interface as Security
        public override string AttackTexturePackName => "foe_cablecam_attack";

        class InnerStateListener : StateMachineListener<StateMachine> 
        {
            public InnerStateListener(Cablecam parent) : base(parent.behaviourStateMachine)
            {
                
            }

            public override void OnBeforeStateEnter(IState enteringState, IState previousState)
            {
                if (enteringState is BehaviourStateSpotDetected && previousState is BehaviourStateTracking)
                {
                     // The reset happens in the before-enter hook, whenever the machine would go
                     // from tracking straight into detected.
                     StateMachine.ResetToDefaultState();
                }
                
                base.OnBeforeStateEnter(enteringState, previousState);
            }
        }
        
    }
}
