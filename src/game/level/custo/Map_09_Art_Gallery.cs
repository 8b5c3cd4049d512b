/*
 * At init, sets the Y of the first PositionAction under "spader_trig" to 2090. It also blocks the
 * inventory: whenever the next UI item is an Inventory, Update plays "fx_error_machine", hides the
 * current UI component and schedules a timed callback that shows a dialog from Brian.
 */
#nullable enable

using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.logger;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.ui;

namespace game.level.custo
{
	public class Map_09_Art_Gallery : ReflectionMap
	{
		public override void InitCustomMap()
		{
			if (InteractivesComponent.Instance.GetInteractiveObject("spader_trig").FindFirstChildrenInteraction(interaction => interaction is PositionAction) is PositionAction positionAction)
			{
				positionAction.Y = 2090;
			}

			base.InitCustomMap();
		}

		public override void Update(int elapsedMilliseconds)
		{
			if (UiComponent.Instance.NextUiItem is ui.Inventory)
			{
				SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"));
				UiComponent.Instance.HideCurrentComponent();
				TimerComponent.Instance.AddTimedCallback(1, 1, true, false, delegate
				{
					// The dialog's close callback hides the dialog again.
					UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT, TextManager.Instance.GetText("name.Brian"), TextManager.Instance.GetText("actor.BOA.Inventory.01"), TextureManager.Instance.GetTexture("people_brian_devil_mask_normal_c"), null, new int[2], true, false, 0, null, delegate ()
					{
						UiComponent.Instance.HideCurrentComponent();
					});
					return;
				});
			}
			base.Update(elapsedMilliseconds);
		}
	}
}
