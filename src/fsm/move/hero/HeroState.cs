/*
 * Common base for hero states that narrows Parent to Hero and, on every exit, turns the hero's
 * pixel-perfect mode back on before the shared being-state exit runs.
 */
using game.actor;
using game.fsm.core;
using game.fsm.move.being;
using game.logger;
using Microsoft.Xna.Framework;
using Logger = game.logger.Logger;

namespace game.fsm.move.hero;

public abstract class HeroState : BeingState
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(HeroState));

    protected internal new Hero Parent => (Hero)base.Parent;

    public HeroState(HeroStateMachine stateMachine) : base(stateMachine, Logger)
    {
    }

    public override bool OnExit(IState nextState)
    {
        Parent.PixelPerfect = true;
        return base.OnExit(nextState);
    }
}
