/*
 * Transition keys used only by the hero, added to the actor's keys. Each key is a static readonly
 * named instance, and HeroStateMachine wires states by these instances.
 */
using game.fsm.move.actor;

namespace game.fsm.move.hero
{
    public class HeroTransition : ActorTransition
    {
        protected internal HeroTransition(string name) : base(name)
        {
        }
    }

    /// <summary>
    /// Because this class inherits ActorTransitions, code can also reach the inherited keys such as
    /// MOVE and STOP through HeroTransitions.
    /// </summary>
    public class HeroTransitions : ActorTransitions
    {
        public static readonly HeroTransition PUSH = new HeroTransition("push");
        public static readonly HeroTransition RELOAD = new HeroTransition("reload");
        public static readonly HeroTransition CHANGE_ITEM = new HeroTransition("changeItem");
        public static readonly HeroTransition CROUCH_START = new HeroTransition("crouch_start");
        public static readonly HeroTransition CROUCH_STOP = new HeroTransition("crouch_stop");
        public static readonly HeroTransition SPRINT_START = new HeroTransition("sprintStart");
        public static readonly HeroTransition SPRINT_STOP = new HeroTransition("sprintStop");
        public static readonly HeroTransition SWIM_START = new HeroTransition("swimStart");
        public static readonly HeroTransition SWIM_STOP = new HeroTransition("swimStop");
    }

}
