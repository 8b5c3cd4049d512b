using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using game.common;
using System;

namespace game.video
{
	/// <summary>
	/// Base for cutscene players. Subclasses start and abort playback and report success as a bool.
	/// </summary>
	public abstract class CutscenePlayer : MonogameDrawableComponent
	{
		private ContentManager _contentManager;

		public CutscenePlayer()
		{
		}

		public override void Initialize()
		{
			// The manager is assigned before base.Initialize, so it already exists for anything
			// that call reaches.
			ContentManager = CutsceneComponent.Instance.ContentManager;
			base.Initialize();
		}

		public abstract bool PlayCutscene(string id, Action callback);

		public abstract bool Abort();

		/// <summary>
		///    Gets and sets the acutal content manager </summary>
		/// <returns> the actual content manager </returns>
		public ContentManager ContentManager
		{
			get
			{
				return _contentManager;
			}
			set
			{
				_contentManager = value;
			}
		}

		public bool IsPlaying { get; set; }
	}
}
