/*
 * An animation change on the spider's actor state machine. It plays the spider's
 * PlantMineTexturePack and passes BeingTransitions.USE and ActorTransitions.STOP to the base
 * change. Its start and end callbacks do nothing, and the mine argument is not used.
 */
using game.actor.mine;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.texture;

namespace game.actor.spider
{
    public class PlantMineSpiderChange : AnimationPackChange
    {
        public PlantMineSpiderChange(Spider spider, MineStatic mine) 
            : base(spider.ActorStateMachine, spider, null, true, BeingTransitions.USE, null, ActorTransitions.STOP, null)
        {
            getAnimationTexturesCallback = () => spider.PlantMineTexturePack;
            innerInitialTransitionCallback = () =>
            {
            };
            innerEndTransitionCallback = () =>
            {
               
            };
        }
    }
}
