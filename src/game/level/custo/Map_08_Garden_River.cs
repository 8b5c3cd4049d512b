/*
 * Lowers the maximum volume of the "Flies noise" sound to 0.2 while this map is active and sets it
 * back to 1 on exit. If that sound isn't a SoundFx, nothing changes.
 */
using game.logger;
using game.sound;

namespace game.level.custo
{
	public class Map_08_Garden_River : CustomMap
	{
		public override void InitCustomMap()
		{
			if (SoundMusicComponent.Instance.GetSound("Flies noise") is SoundFx flies)
			{
				flies.MaxVolume = 0.2f;
			}
			base.InitCustomMap();
		}

		public override void ExitCustomMap()
		{
			if (SoundMusicComponent.Instance.GetSound("Flies noise") is SoundFx flies)
			{
				flies.MaxVolume = 1;
			}
			base.ExitCustomMap();
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_08_Garden_River));
	}
}
