/*
 * Passes when the light component returns a light for id and that light is on; an unknown id
 * fails.
 */
using game.actor;
using game.light;
using game.xml;
namespace game.interaction.condition.light
{
	public class LightOn : Condition
	{
		public string id;

		public LightOn() : base(ConditionType.LIGHT_ON)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			Light light = LightComponent.Instance.GetLight(id);
			return light != null && light.On;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
