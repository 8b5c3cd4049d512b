/*
 * Compares the resolved character's Health with the health attribute, using a comparator read from
 * the operator attribute. For example, health=10 with INFERIOR passes only when Health is below
 * 10.
 */
using System;
using game.actor;
using game.interactive;
using game.util;
using game.xml;
namespace game.interaction.condition.being
{
	public class HasHealth : Condition
	{
		public string id;
		public int health;
		public ConditionComparatorType comparator;

		public HasHealth() : base(ConditionType.BEING_HAS_HEALTH)
		{

		}

		public override bool Test(Actor activator, Actor activated)
		{
			bool result = false;

			InteractiveObject interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);

			// Only character objects whose actor is a Being are compared; anything else yields
			// false.
			if (interactiveObject != null && ActorType.CHARACTER == interactiveObject.Type && interactiveObject.Actor is Being being)
			{
				int currentHealth = being.Health;
				// A comparator outside these five leaves the result false.
				if (ConditionComparatorType.INFERIOR == this.comparator)
				{
					result = currentHealth < this.health;
				}
				else if (ConditionComparatorType.INFERIOR_OR_EQUAL == this.comparator)
				{
					result = currentHealth <= this.health;
				}
				else if (ConditionComparatorType.EQUAL == this.comparator)
				{
					result = currentHealth == this.health;
				}
				else if (ConditionComparatorType.SUPERIOR_OR_EQUAL == this.comparator)
				{
					result = currentHealth >= this.health;
				}
				else if (ConditionComparatorType.SUPERIOR == this.comparator)
				{
					result = currentHealth > this.health;
				}
			}

			return result;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			health = node.GetIntAttribute("health");
			// If parsing the operator attribute throws, the comparator falls back to EQUAL, so the
			// test needs an exact health match.
			try
			{
				this.comparator = EnumUtil.ParseEnum<ConditionComparatorType>(node.GetAttribute("operator"), true);
			}
			catch (Exception)
			{
				comparator = ConditionComparatorType.EQUAL;
			}
		}
	}
}
