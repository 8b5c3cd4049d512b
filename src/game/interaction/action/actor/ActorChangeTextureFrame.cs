/*
 * Jumps the actor behind the object found by id to a fixed index in its current texture array and
 * refreshes the displayed texture, then calls the base resolve.
 */
using game.interactive;
using game.texture;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeTextureFrame : InteractionAction
	{
		
		public string Id;
		
		public int Frame;
		
		public ActorChangeTextureFrame()
			: base(InteractionActionType.ACTOR_CHANGE_TEXTURE_FRAME)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				Texture[] textures = interactiveObject.Actor.Textures;
				// Frame is used directly as a zero-based index and must be below the array length:
				// with 4 textures, a frame of 4 is ignored.
				if(textures != null && Frame < textures.Length)
				{
					interactiveObject.Actor.CurrentFrame = Frame;
					interactiveObject.Actor.UpdateTexture();
				}
			}
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// The default of 1 selects the second entry of the array.
			Frame = node.GetIntAttribute("frame", 1);
		}
	}
}
