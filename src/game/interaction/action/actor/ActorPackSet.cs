/*
 * Assigns a named texture pack to the actor behind the object found by id without playing
 * anything. Unlike ActorPackAnimate and ActorPackTexture, the base resolve runs immediately and in
 * every case, even for a null id, an unknown object or an unknown pack.
 */
using game.interactive;
using game.texture;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorPackSet : InteractionAction
    {
        public string Id;

        public string Pack;

        private InteractiveObject _interactiveObject;

        public ActorPackSet()
            : base(InteractionActionType.ACTOR_PACK_SET)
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
                    // An unknown pack name leaves the actor's textures as they were.
                    if (texturePack != null)
                    {
                        _interactiveObject.Actor.SetTexturePack(texturePack);
                    }
                }
            }
            base.Resolve(activator, activated);
        }

        public override void ImportFromXmlAttributes(Xmlnode node)
        {
            Id = node.GetAttribute(Interaction.ID, null);
            Pack = node.GetAttribute("pack", null);
        }
    }
}
