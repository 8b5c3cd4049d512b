/*
 * Immutable description of a video cutscene: video and audio file names, background color and
 * subtitles, plus a settable handle for the loaded XNA video.
 */
using game.common;
using game.persistence;
using game.storage;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using System.Runtime.ExceptionServices;

namespace game.video
{
	public class Video
	{
		private readonly string _videoFile;
		private readonly string _audioFile;
		private readonly Color _backgroundColor;
		private readonly string _subtitles;
		private Microsoft.Xna.Framework.Media.Video _videoXna;

        public Video(string videoFile, string audioFile, Color backgroundColor, string subtitles)
		{
			_videoFile = videoFile;
			_audioFile = audioFile;
			_backgroundColor = backgroundColor;
			_subtitles = subtitles;
		}

		public string VideoFile
		{
			get
			{
				return _videoFile;
			}
		}

		public string AudioFile
		{
			get
			{
				return _audioFile;
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}
		}

		public string Subtitles
		{
			get
			{
				return _subtitles;
			}
		}

		/// <summary>
		/// The only mutable member; it stays null until assigned.
		/// </summary>
		public Microsoft.Xna.Framework.Media.Video VideoXna
		{
			get
			{
				return _videoXna;
			}
			set
			{
				this._videoXna = value;
			}
		}
	}
}
