/*
 * Makes three employee objects solid as objects. When the "After Dumont employees" group exists in
 * the map events, it appends a Wait of value 15000 that holds one disabling ActorChangeEnabled per
 * employee.
 */
#nullable enable

using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.interaction.action.general;
using game.interaction.evnt;
using game.interactive;
using game.logger;

namespace game.level.custo
{
	public class Map_05_Office_Hall : CustomMap
	{

		public override void InitCustomMap()
		{
			string[] ids = { "employee_dumont_02",  "employee_dumont_04",  "employee_dumont_05" };
			for (int i = 0; i < ids.Length; i++)
			{
				// Each listed id is expected to exist among the interactive objects.
				InteractivesComponent.Instance.InteractiveObjects.Find(o => o.Id == ids[i]).SetSolid(InteractiveObject.SolidForObject);
			}
			if (Map.MapEvents.FindFirstChildrenInteraction(interaction => interaction is InteractionGroup && ((InteractionGroup)interaction).Id == "After Dumont employees") is InteractionGroup dumontEmployees)
			{
				Wait wait = new Wait { Value = 15000 };
				dumontEmployees.AddInteraction(wait);
				// The disable actions are added as children of the Wait, not of the group itself.
				for (int i = 0; i < ids.Length; i++)
				{
					wait.AddInteraction(new ActorChangeEnabled { Id = ids[i], Enabled = false });
				}
			}
			base.InitCustomMap();
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_05_Office_Hall));
	}
}
