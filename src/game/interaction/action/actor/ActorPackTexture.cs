/*
 * Shows a frame from a named texture pack on the actor behind the object found by id, via a
 * PlayTextureChange on the actor's state machine, together with the timer value from XML. The base
 * resolve is handed to the change as a callback. If the id, the object or the pack is missing, the
 * base resolve is not called.
 */
using game.fsm.move.actor;
using game.interactive;
using game.texture;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorPackTexture : InteractionAction
    {
        public string Id;

        public string Pack;

        public int Frame;

        public int Timer;

        private InteractiveObject _interactiveObject;
        
        public ActorPackTexture()
            : base(InteractionActionType.ACTOR_PACK_TEXTURE)
        {

        }

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
        {
            if (Id != null)
            {
                _interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
                if (_interactiveObject != null)
                {
                    TexturePack texturePack = TexturePackManager.Instance.GetTexturePack(Pack);
                    if (texturePack != null)
                    {
                        // The XML frame counts from 1 and is turned into a zero-based index: frame
                        // 3 becomes 2, and the default frame 0 becomes -1.
                        _interactiveObject.Actor.ActorStateMachine.TriggerChange(
                            new PlayTextureChange(_interactiveObject.Actor, texturePack, Frame - 1, Timer,
                                () => { base.Resolve(activator, activated); }));
                    }
                }
            }
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Id = node.GetAttribute(Interaction.ID, null);
            Pack = node.GetAttribute("pack", null);
            Timer = node.GetIntAttribute("timer", 0);
            Frame = node.GetIntAttribute("frame", 0);
        }
    }
}
