/*
 * Changes which expression icon an object uses, read from the LevelParser.ActivateIcon attribute.
 * For the hero id, Resolve updates both the hero's default expression type and its current
 * expression; for any other object it sets the icon used on activation. The base resolve runs in
 * every case.
 */
using game.actor;
using game.expression;
using game.interactive;
using game.level;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorChangeIcon : InteractionAction
	{
		
		public string Id;
		
		public ExpressionType ExpressionType;
		
		public ActorChangeIcon()
			: base(InteractionActionType.ACTOR_CHANGE_ICON)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null)
			{
				// This branch casts the actor to Hero, so it relies on the Hero.ID object wrapping
				// a Hero; it sets the default as well as the live expression.
				if(Id == Hero.ID)
				{
					((Hero)interactiveObject.Actor).DefaultExpressionType = ExpressionType;
					interactiveObject.Actor.Expression.ExpressionType = ExpressionType;
				} 
				else
				{
					interactiveObject.ActivationExpressionType = ExpressionType;
				}
			}
			
			base.Resolve(activator, activated);
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// Any exception from the lookup falls back to NO_EXPRESSION, so a bad attribute clears
			// the icon instead of aborting the import.
			try
			{
				ExpressionType = ExpressionType.Get(node.GetAttribute(LevelParser.ActivateIcon, null));
			}
			catch (System.Exception)
			{
				ExpressionType = ExpressionType.NO_EXPRESSION;
			}
		}
	}
}
