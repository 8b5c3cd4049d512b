/*
 * On entry the mimic attacks: it reveals itself if it was hidden, freezes input, turns toward the
 * hero and lunges for 500 ms, and schedules its own DIE transition after those same 500 ms. It
 * also sends every other mimic to SEARCH, shows the attack image, shakes the screen and plays a
 * random attack sound. On exit input is frozen for 1000 ms and up to two optional interaction
 * macros are resolved.
 */
using System.Linq;
using game.action;
using game.component;
using game.fsm.core;
using game.input;
using game.interaction;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.timer;
using game.util;

namespace game.actor.mimic
{
    public class MimicStateAttacking : MimicState
    {
        private SoundFx sound;

        public MimicStateAttacking(MimicStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.InteractiveObject.State = "attack";

            // The mimic is removed from StateMachine.mimic and made visible only when it comes
            // from the hidden still state.
            if (previousState is MimicStateHiddenStill)
            {
                StateMachine.mimic.Remove(Parent);

                Parent.Visible = true;
            }

            InputComponent.Instance.FreezeInput(500);

            // Look at hero
            Parent.SetCurrentOrientation(Orientation.CalculateOrientation(Parent.CenterX, Parent.CenterY, InteractivesComponent.Instance.GetHero(true).CenterX, InteractivesComponent.Instance.GetHero(true).CenterY));

            // The lunge moves in the newly set facing direction at speed 0.040 for 500 ms, the
            // same delay as the DIE callback.
            Parent.MoveVectors.Add(new WalkActionMoveVector( GameAction.GetWalkActionFromOrientation(Parent.CurrentOrientation), 0.040f, 500));

            TimerComponent.Instance.AddTimedCallback(500, () => StateMachine.TriggerTransition(MimicTransitions.DIE));

            // Every mimic other than this one is sent to SEARCH.
            InteractivesComponent.Instance.InteractiveObjects.Select(o => o.Actor).OfType<Mimic>().Where(actor => actor != Parent).ToList().ForEach(mimic => mimic.MimicStateMachine.TriggerTransition(MimicTransitions.SEARCH));
            
            Parent.DisplayAttack();

            BlendComponent.Instance.Shake(600, 60, 60);

            // The loop draws again until the sound differs from the one this state played last
            // time, so the same attack sound never plays twice in a row. On the first entry the
            // field is still null, so any non-null sound ends the loop.
            SoundFx newSound = this.sound;
            while (newSound == this.sound)
            {
                newSound = SoundMusicComponent.Instance.GetSound("witch attack " + RandomUtil.Random(1, 8));
            }
            this.sound = newSound;
            SoundMusicComponent.Instance.Play(this.sound);

            return base.OnEntry(previousState);
        }

        public override bool OnExit(IState nextState)
        {
            // This freeze is longer than the 500 ms freeze applied on entry.
            InputComponent.Instance.FreezeInput(1000);

            // A shared macro runs first, then one keyed by this mimic's Id; either is skipped when
            // it is not defined.
            InteractionMacro macro = InteractionMacro.GetMacro("macro_mimic_attack");
            if (macro != null)
            {
                macro.Resolve(Parent, null);
            }
            InteractionMacro macro2 = InteractionMacro.GetMacro("macro_mimic_attack_"+Parent.Id);
            if (macro2 != null)
            {
                macro2.Resolve(Parent, null);
            }
            return base.OnExit(nextState);
        }
    }
}
