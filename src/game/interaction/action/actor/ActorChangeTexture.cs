/*
 * Swaps the texture of the actor behind the object found by id and sets its drawing offset,
 * optionally also replacing its frame array with the animated set registered under the texture's
 * name. The texture is looked up once at import. Resolve applies both offsets, forces a quad
 * position update, then switches the texture, and calls the base resolve in every case.
 */
using game.actor;
using game.interactive;
using game.texture;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeTexture : InteractionAction
	{
		
		public string Id;
		
		public Texture Texture;
		
		public bool Animated;
		
		public int OffsetX;
		
		public int OffsetY;
		
		public ActorChangeTexture()
			: base(InteractionActionType.ACTOR_CHANGE_TEXTURE)
		{
		}

        public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			// If Texture is null the whole change is skipped, offsets included.
			if (interactiveObject != null && Texture != null)
			{
				Actor actor = interactiveObject.Actor;
				actor.OffsetX = OffsetX;
				actor.OffsetY = OffsetY;
				// The quad position is forced only after both offsets have been set.
				actor.ForceQuadPositionUpdate();
				if(Animated)
				{
					// Frames are looked up by the base texture's name; if no animated set exists,
					// the actor keeps its old frame array and only the texture changes.
					Texture[] animatedTextures = TextureManager.Instance.GetAnimatedTextures(Texture.Name);
					if(animatedTextures != null)
					{
						actor.Textures = animatedTextures;
					}
					actor.UseTexture(Texture);
				} 
				else 
				{
					actor.UseTexture(Texture);
				}
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
            Texture = TextureManager.Instance.GetTexture(node.GetAttribute("texture", null));
			Animated = node.GetBoolAttribute("animated", false);
			OffsetX = node.GetIntAttribute("offset_x", 0);
			OffsetY = node.GetIntAttribute("offset_y", 0);
		}
	}
}
