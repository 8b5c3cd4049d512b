/*
 * Draws a mirror reflection for each character on the map, clipped to the bounds of the
 * "reflexion" object. Init collects the Being of every InteractiveCharacter, creates one
 * AnimatedOrientedSprite per being and adds it to the mirror's grid. Each Update copies position,
 * frame, texture pack and orientation from every being to its sprite. It then clips the sprite's
 * quad to the mirror rectangle by rewriting vertex positions and texture coordinates, and decides
 * visibility. Two custom actions toggle a cursed flag that gives the hero's reflection devil
 * texture packs. InitCustomMap must run before Update, because Update indexes the dictionary that
 * Init fills.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.actor;
using game.interaction.action.advanced;
using game.interactive;
using game.level;
using game.logger;
using game.sprite;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Linq.Expressions;
using game.texture;
using game.action;
using game.interaction;
using game.interaction.evnt;
using game.persistence;
using game.ui;
using game.actor.mine;
using game.sound;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using game.xml;
using game.interaction.action.general;

namespace game.level.custo
{
	public class Map_05_Office_Bathroom : CustomMap
	{
		public Map_05_Office_Bathroom()
		{
			// Scripts call SET_MIRROR_CURSED and RESET_MIRROR_CURSED to flip _cursed. Each action
			// resolves its child actions afterwards so the script carries on. UpdateReflexion
			// reads the flag every frame, so the change shows on the next update.
			CustomActions["SET_MIRROR_CURSED"] = new JavaActionExec<JavaAction, Actor>(
				(action, actor) =>
				{
					_cursed = true;
					action.ResolveChildActions(actor, null);
				}
			);
			CustomActions["RESET_MIRROR_CURSED"] = new JavaActionExec<JavaAction, Actor>(
				(action, actor) =>
				{
					_cursed = false;
					action.ResolveChildActions(actor, null);
				}
			);
		}

		public override void InitCustomMap()
		{
			InteractiveObject mirrorInteractiveObject = InteractivesComponent.Instance.GetInteractiveObject("reflexion");
			if (mirrorInteractiveObject != null)
			{
				_mirror = mirrorInteractiveObject.Actor;
			}

			// Every interactive character's actor is cast to Being here, and this list order is
			// the order Update walks.
			_beings = InteractivesComponent.Instance.InteractiveObjects.OfType<InteractiveCharacter>().Select(interactiveCharacter => (Being)interactiveCharacter.Actor).ToList();
			// Sprites start at 0,0; their real position is set on the first Update.
			_beings.ForEach(being => _reflexions[being] = new AnimatedOrientedSprite(0f, 0f));
			_reflexions.Values.ToList().ForEach(sprite => TileLayerComponent.Instance.AddSprite(_mirror.ParentGrid, sprite));
			base.InitCustomMap();
		}

		public override void Update(int elapsedMilliseconds)
		{
			for (int i = 0; i < _beings.Count; i++)
			{
				Being being = _beings[i];
				AnimatedOrientedSprite reflexionSprite = _reflexions[being];
				UpdateReflexion(elapsedMilliseconds, being, reflexionSprite);
			}
			if (Game.DrawDebug)
			{
				VisualDebugComponent.Instance.DrawLine(-10000f, _yAxis, 100000f, _yAxis, Color.Red);
			}
			base.Update(elapsedMilliseconds);
		}

		/// <summary>
		/// Rebuilds one reflection sprite from its source being on every frame.
		/// </summary>
		private void UpdateReflexion(int elapsedMilliseconds, Being sourceBeing, AnimatedOrientedSprite reflexionSprite)
		{
			TexturePack texturePack = sourceBeing.TexturePack;
			// When cursed, only the Hero's reflection changes pack. It first tries the id with the
			// normal pack type replaced by the devil one. If no such pack exists, it picks a plain
			// devil walk or run pack, depending on whether the normal id contains "walk" or "run".
			// Next it tries a plain devil stand pack, and as a last resort it keeps the being's
			// own pack, so some pack is always set.
			if (_cursed && sourceBeing is Hero)
			{
				string normalPackId = texturePack.Id;
				string cursedPackId = texturePack.Id.Replace(Hero.PACK_TYPE_NORMAL, Hero.PACK_TYPE_DEVIL);
				texturePack = TexturePackManager.Instance.GetTexturePack(cursedPackId);
				if (texturePack == null)
				{
					Hero hero = (Hero)sourceBeing;
					if (normalPackId.Contains("walk"))
					{
						texturePack = hero.GetTexturePack(Hero.TEXTURE_WALK, Hero.PACK_TYPE_DEVIL, "plain");
					}
					else if (normalPackId.Contains("run"))
					{
						texturePack = hero.GetTexturePack(Hero.TEXTURE_RUN, Hero.PACK_TYPE_DEVIL, "plain");
					}
				}
				if (texturePack == null)
				{
					texturePack = ((Hero)sourceBeing).GetTexturePack(Hero.TEXTURE_STAND, Hero.PACK_TYPE_DEVIL, "plain");
				}
				if (texturePack == null)
				{
					texturePack = sourceBeing.TexturePack;
				}
			}
			reflexionSprite.SetTexturePack(texturePack);
			// Vertical orientations are swapped for their opposite and horizontal ones are kept,
			// so a being facing the mirror shows its other side in it.
			OrientationType orientationType = sourceBeing.CurrentOrientation.IsVertical() ? sourceBeing.CurrentOrientation.GetOpposedOrientation() : sourceBeing.CurrentOrientation;
			reflexionSprite.X = sourceBeing.X;
			// Reflects Y about _yAxis relative to the mirror. With mirror Y 300, axis 255 and
			// being Y 200, the being is 55 from the axis and the reflection lands at 300 - 55 =
			// 245.
			reflexionSprite.Y = _mirror.Y - (_yAxis - sourceBeing.Y);
			reflexionSprite.SetCurrentOrientation(orientationType, true);
			reflexionSprite.CurrentFrame = sourceBeing.CurrentFrame;
			// UpdateTexture and Update run before the clipping below, so RectDraw and the vertices
			// read next already match this frame's animation frame and position.
			reflexionSprite.UpdateTexture();
			reflexionSprite.Update(elapsedMilliseconds);
			float rectReflexionLeft = reflexionSprite.RectDraw.Left;
			float rectReflexionRight = reflexionSprite.RectDraw.Right;
			float rectReflexionBottom = reflexionSprite.RectDraw.Bottom;
			float rectReflexionTop = reflexionSprite.RectDraw.Top;
			VisualDebugComponent.Instance.DrawRectOutline(rectReflexionLeft, rectReflexionBottom, rectReflexionRight, rectReflexionTop, Color.Pink);
			// Intersects the sprite's draw rectangle with the mirror's by taking the larger left
			// and bottom and the smaller right and top. Example: sprite left 100 and right 140
			// with mirror left 120 and right 200 gives left 120, right 140 and width 20. A width
			// or height at or below zero means there is no overlap.
			float left = reflexionSprite.RectDraw.Left > _mirror.RectDraw.Left ? reflexionSprite.RectDraw.Left : _mirror.RectDraw.Left;
			float right = reflexionSprite.RectDraw.Right < _mirror.RectDraw.Right ? reflexionSprite.RectDraw.Right : _mirror.RectDraw.Right;
			float bottom = reflexionSprite.RectDraw.Bottom > _mirror.RectDraw.Bottom ? reflexionSprite.RectDraw.Bottom : _mirror.RectDraw.Bottom;
			float top = reflexionSprite.RectDraw.Top < _mirror.RectDraw.Top ? reflexionSprite.RectDraw.Top : _mirror.RectDraw.Top;
			float width = right - left;
			float height = top - bottom;
			// XNA vertices are structs, so these are copies; they are edited here and then written
			// back to the sprite.
			VertexPositionColorTexture vertex1 = reflexionSprite.Vertex1;
			VertexPositionColorTexture vertex2 = reflexionSprite.Vertex2;
			VertexPositionColorTexture vertex3 = reflexionSprite.Vertex3;
			VertexPositionColorTexture vertex4 = reflexionSprite.Vertex4;
			vertex1.Position = new Vector3(left, bottom, vertex1.Position.Z);
			vertex2.Position = new Vector3(right, bottom, vertex2.Position.Z);
			vertex3.Position = new Vector3(left, top, vertex3.Position.Z);
			vertex4.Position = new Vector3(right, top, vertex4.Position.Z);
			game.texture.Texture texture = reflexionSprite.Texture;
			float invTextureAtlasWidth = 1f / texture.TextureAtlas.Width;
			float invTextureAtlasHeight = 1f / texture.TextureAtlas.Height;
			// Texture coordinates are shifted by how far clipping moved the left and bottom edges,
			// then divided by the atlas size. In the example above, the left edge starts 20 pixels
			// in from texture.X.
			float textLeftX = (texture.X + (left - rectReflexionLeft)) * invTextureAtlasWidth;
			float textRightX = (texture.X + (left - rectReflexionLeft) + width) * invTextureAtlasWidth;
			float textTopY = texture.Y * invTextureAtlasHeight;
			float textBottomY = (texture.Y + texture.Height + (rectReflexionBottom - bottom)) * invTextureAtlasHeight;
			// ReverseX and ReverseY swap which edge coordinate each corner gets, which mirrors the
			// image while keeping the clipped quad.
			vertex1.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? textRightX : textLeftX, reflexionSprite.ReverseY ? textTopY : textBottomY);
			vertex2.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? textLeftX : textRightX, reflexionSprite.ReverseY ? textTopY : textBottomY);
			vertex3.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? textRightX : textLeftX, reflexionSprite.ReverseY ? textBottomY : textTopY);
			vertex4.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? textLeftX : textRightX, reflexionSprite.ReverseY ? textBottomY : textTopY);
			reflexionSprite.Vertex1 = vertex1;
			reflexionSprite.Vertex2 = vertex2;
			reflexionSprite.Vertex3 = vertex3;
			reflexionSprite.Vertex4 = vertex4;
			// The reflection shows only when the source is visible, the clipped area is non-empty
			// and _yAxis lies between the being's Y and Y plus its height; otherwise it is hidden.
			if (sourceBeing.Visible && width > 0f && height > 0f)
			{
				if (sourceBeing.Y > _yAxis || sourceBeing.Y + sourceBeing.Height < _yAxis)
				{
					reflexionSprite.Visible = false;
					return;
				}
				reflexionSprite.Visible = true;
				return;
			}
			else
			{
				reflexionSprite.Visible = false;
			}
		}

		// Fields : ---------------------------------
		private Actor _mirror;
		/// <summary>
		/// Y line that reflections are mirrored about, also drawn as a red debug line in Update.
		/// </summary>
		private int _yAxis = 255;
		/// <summary>
		/// The map starts cursed until RESET_MIRROR_CURSED runs.
		/// </summary>
		private bool _cursed = true;
		private List<Being> _beings = new List<Being>();
		/// <summary>
		/// Holds one reflection sprite per being, keyed by the Beings in _beings.
		/// </summary>
		private readonly Dictionary<Being, AnimatedOrientedSprite> _reflexions = new Dictionary<Being, AnimatedOrientedSprite>();

		// Static fields : --------------------------
		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_05_Office_Bathroom));
	}
}
