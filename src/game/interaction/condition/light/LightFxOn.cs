/*
 * Finds the light named by lightId and reports the on state of its first effect whose Id equals
 * id.
 */
using game.actor;
using game.light;
using game.sprite;
using game.xml;
namespace game.interaction.condition.light
{
	public class LightFxOn : Condition
	{
		public string id;
		public string lightId;

		public LightFxOn() : base(ConditionType.LIGHT_FX_ON)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			Light light = LightComponent.Instance.GetLight(lightId);
			if (light != null)
			{
				foreach (LightFx lightFx in light.LightFxs)
				{
					if (id == lightFx.Id)
					{
						return lightFx.On;
					}
				}
			}
			// An unknown light, or a light with no matching effect, gives false.
			return false;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			lightId = node.GetAttribute("light_id");
		}
	}
}
