/*
 * Base for being states: on entry each sets the being's texture pack from the TexturePack property
 * and turns animation on, so subclasses choose visuals by overriding that property.
 */
using game.actor;
using game.fsm.core;
using game.fsm.move.actor;
using game.logger;
using game.texture;

namespace game.fsm.move.being;

public abstract class BeingState : ActorState
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(BeingState));

    private readonly Being _parent;

    public BeingState(BeingStateMachine stateMachine) : this(stateMachine, Logger)
    {
    }

    public BeingState(BeingStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
    {
        // The cast requires the machine's parent to be a Being, which the BeingStateMachine
        // constructor's parameter type ensures.
        _parent = (Being)stateMachine.Parent;
    }

    public override bool OnEntry(IState previousState)
    {
        _parent.SetTexturePack(TexturePack);
        _parent.Animate = true;
        return base.OnEntry(previousState);
    }

    public virtual TexturePack TexturePack => _parent.StillTexturePack;

    /// <summary>
    /// Hides the base Parent with a Being-typed value.
    /// </summary>
    public Being Parent => _parent;
}
