/*
 * Holds the single cutscene player and the persisted list of watched cutscene ids. Update, Draw,
 * Resize and Reset pass straight to the player, which the replaceable GetCutscenePlayer factory
 * builds when Instance is first read. The watched list loads lazily from storage on first access,
 * and the full list is written back each time a new id is added.
 */
using game.common;
using game.storage;
using game.texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using game.persistence;

namespace game.video
{
	public class CutsceneComponent : MonogameDrawableComponent
	{
		/// <summary>
		/// Must be replaced before Instance is first read, because the private constructor calls it
		/// once. The default ignores the game and returns a slideshow player.
		/// </summary>
		public static Func<CommonGame, CutscenePlayer> GetCutscenePlayer = game => new SlideshowCutscenePlayer();

		private static readonly Lazy<CutsceneComponent> Lazy = new Lazy<CutsceneComponent>(() => new CutsceneComponent());

		public CutscenePlayer CutscenePlayer;
		public static readonly string FOLDER_VIDEO = "video";
		public static readonly string FOLDER_SLIDESHOW = "slideshow";
		private ContentManager _contentManager;
		private List<string> _watchedVideos;

		public static CutsceneComponent Instance => Lazy.Value;

		private CutsceneComponent()
		{
			CutscenePlayer = GetCutscenePlayer((CommonGame) Game);
		}

		public override void Initialize()
		{
			CutscenePlayer.Initialize();
		}

		public override void Resize(Rectangle windowRectangle)
		{
			base.Resize(windowRectangle);
			CutscenePlayer?.Resize(windowRectangle);
		}

		public string GetRecordManagerPath()
		{
			return "v.dbx";
		}

		public override void Reset()
		{
			CutscenePlayer?.Reset();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			CutscenePlayer?.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			CutscenePlayer?.Draw(gameTime);
		}

		public void SetVideoWatched(string id)
		{
			// Duplicate ids are ignored, so watching the same cutscene again causes no write.
			if (!WatchedVideos.Contains(id))
			{
				Logger.Info("Saving watched video {0}", id);
				WatchedVideos.Add(id);
				SaveWatchedVideos();
			}
		}

		public void SaveWatchedVideos()
		{
			try
			{
				// Serializes into memory first so storage receives one complete byte array. Any
				// failure is logged and the in-memory list is kept.
				using (var stream = new System.IO.MemoryStream())
				{
					Logger.Debug("Serializing");
					ListStringSerializable serializableWatchedList = new ListStringSerializable();
					serializableWatchedList.Data.AddRange(WatchedVideos);
					PersistenceManager.Serialize(stream, serializableWatchedList);

					Logger.Debug("Serializing Done");

					byte[] bytes = stream.ToArray();
					StorageManager.Instance.WriteBytes(GetRecordManagerPath(), bytes, true, "vid");
				}

				Logger.Info("Saved watched videos {0}");
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while serializing watched video list");
			}
		}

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

		public List<string> WatchedVideos
		{
			get
			{
				if (_watchedVideos == null)
				{
					_watchedVideos = new List<string>();

					// Item1 is the stream to read and Item2 a cleanup action, which the finally
					// block runs on every path, including the early returns.
					Tuple<System.IO.Stream, Action> tuple = null;
					try
					{
						tuple = StorageManager.Instance.Read(GetRecordManagerPath(), true, null);
						using (System.IO.Stream reader = tuple.Item1)
						{
							// A missing stream or a read error leaves the list empty but cached,
							// so the next save writes only ids added afterwards.
							if (reader == null)
							{
								Logger.Warn("No data to read - probably first launch");
								return _watchedVideos;
							}

							ListStringSerializable saveSlotData = PersistenceManager.Deserialize<ListStringSerializable>(reader);
							List<string> list = saveSlotData.Data;
							if (list != null)
							{
								_watchedVideos.AddRange(list);
							} 
						}
					}
					catch (Exception e)
					{
						Logger.Error(e, "Error while loading watched video list");
						return _watchedVideos;
					}
					finally
					{
						tuple?.Item2?.Invoke();
					}
				}

				return _watchedVideos;
			}
		}

		private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(CutsceneComponent));

		/// <summary>
		/// False whenever no player exists.
		/// </summary>
		public bool IsPlaying => CutscenePlayer != null && CutscenePlayer.IsPlaying;
	}
}
