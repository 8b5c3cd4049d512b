/*
 * Turns a compact positions string into a chain of movement steps built once at import time.
 * Underscore-separated items become relative moves (when signed), absolute moves or waits, and
 * each is attached with AddInteraction to the step before it, so the chain starts at this action.
 * OffsetAction and PositionAction are the move steps; each looks up its target by the shared id
 * every time it resolves. With loop set, the last step links back to this action, closing the
 * chain into a cycle.
 */
using System;
using game.actor;
using game.interaction.action.general;
using game.interactive;
using game.level;
using game.logger;
using game.xml;

namespace game.interaction.action.actor
{

	public class ActorChangePosition : InteractionAction
	{
		
		private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorChangePosition));
		
		public string Id;
		
		/// <summary>
		/// Example "+2,0_500_10,4": a relative move by (2, 0), a wait with value 500, then an
		/// absolute move to (10, 4).
		/// </summary>
		public string Positions;
		
		/// <summary>
		/// When true, the tail of the chain gets this action as its follow-up.
		/// </summary>
		public bool Loop;

		public ActorChangePosition () : base(InteractionActionType.ACTOR_CHANGE_POSITION)
		{
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			Positions = node.GetAttribute("positions", "");
			Loop = node.GetBoolAttribute("loop", false);
			
			try 
			{
				// current is the tail of the chain; each parsed step is attached to it and then
				// becomes the new tail.
				InteractionAction current = this;

				// Empty items from doubled, leading or trailing underscores are dropped.
				string[] positionItems = Positions.Split("_".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
				foreach (string positionItem in positionItems)
				{
					try 
					{
						if(positionItem.Contains(","))
						{
							string[] positionSplit = positionItem.Split(',');
							
							// Any plus or minus sign marks a relative move: "-1,3" gives
							// OffsetAction(-1, 3), while "4,7" gives PositionAction(4, 7);
							// int.Parse accepts the leading sign.
							if(positionItem.Contains("+") || positionItem.Contains("-"))
							{
                                int offsetx = int.Parse(positionSplit[0]);
                                int offsety = int.Parse(positionSplit[1]);

								InteractionAction action = new OffsetAction(Id, offsetx, offsety);
								current.AddInteraction(action);
								current = action;
							} 
							else 
							{
								int posX = int.Parse(positionSplit[0]);
								int posY = int.Parse(positionSplit[1]);

								InteractionAction action = new PositionAction(Id, posX, posY);
								current.AddInteraction(action);
								current = action;
							}
						} 
						else 
						{
							// An item without a comma becomes a Wait whose Value is the parsed
							// number.
							Wait wait = new Wait();
							wait.Value = int.Parse(positionItem);
							current.AddInteraction(wait);
							current = wait;
						}
					} 
					catch (System.Exception) 
					{
						// A bad item is logged and skipped; later items attach to the last step
						// that parsed, so the rest of the chain survives.
						Logger.Warn("Error while parsing '{0}' from positions '{1}'", positionItem, Positions);
					}
				}
				
				// Loop is ignored when the string has no items, since there is no step to link
				// back from.
				if (Loop && positionItems.Length > 0) 
				{
					// Adding this action as the tail's follow-up closes the chain into a cycle.
					current.AddInteraction(this);
				}
			}
			catch (System.Exception e) 
			{
				Logger.Error(e, "Error while parsing positions");
			}
		}
	}
	
	
	/// <summary>
	/// Chain step that shifts the target actor by X and Y relative to wherever it is when the step
	/// resolves.
	/// </summary>
	internal class OffsetAction : InteractionAction 
	{
		public string Id;
		public int X;
		public int Y;
		
		public OffsetAction (string id, int offsetx, int offsety) : base(InteractionActionType.ACTOR_CHANGE_POSITION)
		{
			Id = id;
			X = offsetx;
			Y = offsety;
		}
		
		public override void Resolve(Actor activator, Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Actor.AddPosition(X, Y);
				// Zone coordinates are recomputed after AddPosition so they match the moved actor.
				interactiveObject.Actor.Zones.UpdateCoordinates();
			}
			base.Resolve(activator, activated);
		}
	}

	
	/// <summary>
	/// Chain step that places the target actor at absolute X and Y; the constructor parameters are
	/// named offsetx and offsety but are stored as those absolute coordinates.
	/// </summary>
	internal class PositionAction : InteractionAction 
	{
		public string Id;
		public int X;
		public int Y;
		public PositionAction (string id, int offsetx, int offsety) : base(InteractionActionType.ACTOR_CHANGE_POSITION)
		{
			Id = id;
			X = offsetx;
			Y = offsety;
		}
		
		public override void Resolve(Actor activator, Actor activated)
		{
			InteractiveObject interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
			if (interactiveObject != null) 
			{
				interactiveObject.Actor.SetPosition(X, Y);
			}
			base.Resolve(activator, activated);
		}
	}
}
