/*
 * Runs a scripted rope-swing scene. The hero is hidden and pinned at a fixed point while a
 * separate hanging actor plays swing animations from six texture packs; left presses timed to
 * certain frames build the swing up pack by pack until the hero grabs a ladder. InitCustomMap
 * caches sounds and actors, mutes the hero's footstep sounds (ExitCustomMap restores them) and
 * registers timers for poison damage and a delayed start. Update waits for _startFlag and enabled
 * input, turns hero input into swing or ladder control, and calls OnNewFrame when the hanging
 * animation changes frame. OnNewFrame owns _packIndex: it moves it up or down at frame 0, and
 * switches from hanging to the ladder at frame 5 of the last swing pack once _grab is set.
 */
using System;
using game.actor;
using game.component;
using game.interaction.action;
using game.interaction.action.advanced;
using game.interaction.condition.advanced;
using game.interaction.evnt;
using game.persistence;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.tile;
using Microsoft.Xna.Framework;
using game.logger;
using game.interactive;

namespace game.level.custo;

public class Map_00_Inner_Elevator : CustomMap
{
	private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_00_Inner_Elevator));

	private TexturePack _texturePack00 = TexturePackManager.Instance.GetTexturePack("hero_hang_0");

	private TexturePack _texturePack01 = TexturePackManager.Instance.GetTexturePack("hero_hang_1");

	private TexturePack _texturePack02 = TexturePackManager.Instance.GetTexturePack("hero_hang_2");

	private TexturePack _texturePack03 = TexturePackManager.Instance.GetTexturePack("hero_hang_3");

	private TexturePack _texturePack04 = TexturePackManager.Instance.GetTexturePack("hero_hang_4");

	private TexturePack _texturePack05 = TexturePackManager.Instance.GetTexturePack("hero_hang_5");

	/// <summary>
	/// _packs[0] to _packs[4] are the swing stages that OnNewFrame moves between; _packs[5] is set
	/// only by the ladder grab.
	/// </summary>
	private TexturePack[] _packs;

	/// <summary>
	/// For each pack, the hanging-actor frames on which a left press counts as a swing; packs 0 and
	/// 5 hold a single 0 because new int[1] is zero-filled.
	/// </summary>
	private int[][] _swingIndicesPerPack;

	/// <summary>
	/// TimeBetweenFrame for each swing pack; it has five entries, matching the 0 to 4 range that
	/// _packIndex is clamped to while swinging.
	/// </summary>
	private int[] _swingAnimationSpeed;

	/// <summary>
	/// Ladder column x and the vertical limits the hero is clamped to on the ladder; _minY is also
	/// the hanging height.
	/// </summary>
	private int _ladderX = 180;

	private int _minY = 565;

	private int _maxY = 700;

	private SoundFx _soundRope1;

	private SoundFx _soundRope2;

	private SoundFx _soundRope3;

	private SoundFx _soundRope4;

	private SoundFx _soundRopeLadder;

	private SoundFx _soundLadder;

	private Hero _hero;

	private Actor _heroHang;

	private Actor _heroLadder;

	private bool _startFlag;

	private bool _startFlag2;

	private bool _heroHanging;

	private bool _heroOnLadder;

	private bool _heroDead;

	/// <summary>
	/// Last _heroHang frame seen by Update, so OnNewFrame runs once per frame change.
	/// </summary>
	private int _currentFrame;

	/// <summary>
	/// Counted swings; only ever incremented, so the total carries across packs.
	/// </summary>
	private int _swingCount;

	/// <summary>
	/// Set by a left press during an update and cleared by the next OnNewFrame.
	/// </summary>
	private bool _swingMore;

	private bool _swingToNewPack;

	/// <summary>
	/// Set on the first visit to frame 5 of the last swing pack and never cleared; the next such
	/// visit grabs the ladder.
	/// </summary>
	private bool _grab;

	private int _packIndex;

	private int[] _swingIndices;

	private SoundFx _originalWalkSound;

	private SoundFx _originalSprintSound;

	private Actor _poison;

	private bool _poisonMoving;

	public Map_00_Inner_Elevator()
	{
		_packs = new TexturePack[6] { _texturePack00, _texturePack01, _texturePack02, _texturePack03, _texturePack04, _texturePack05 };
		_swingIndicesPerPack = new int[6][]
		{
			new int[1],
			new int[4] { 0, 1, 2, 7 },
			new int[5] { 0, 1, 2, 3, 9 },
			new int[6] { 0, 1, 2, 3, 9, 10 },
			new int[9] { 0, 1, 2, 3, 4, 9, 12, 13, 14 },
			new int[1]
		};
		_swingAnimationSpeed = new int[5] { 180, 180, 160, 140, 180 };
		// Let map scripts test whether the hero is on the rope or on the ladder.
		CustomConditions["ON_ROPE"] = new JavaConditionTest<JavaCondition, Actor>((JavaCondition condition, Actor actor) => _heroHanging);
		CustomConditions["ON_LADDER"] = new JavaConditionTest<JavaCondition, Actor>((JavaCondition condition, Actor actor) => _heroOnLadder);
		// Fires at most once: the _heroDead latch makes the test true only on the first check
		// after the hero dies.
		CustomEvents["ON_HERO_DEATH"] = new JavaEventTestImpl(true, 1, () => true, delegate
		{
			if (!_hero.Alive && !_heroDead)
			{
				_heroDead = true;
				return true;
			}
			return false;
		});
		// Any exception from the input component is swallowed here.
		try
		{
			game.input.InputComponent.Instance.Inputable = false;
		}
		catch (Exception)
		{
		}
	}

	public override void InitCustomMap()
	{
		_soundRope1 = SoundMusicComponent.Instance.GetSound("rope creaks 1");
		_soundRope2 = SoundMusicComponent.Instance.GetSound("rope creaks 2");
		_soundRope3 = SoundMusicComponent.Instance.GetSound("rope creaks 3");
		_soundRope4 = SoundMusicComponent.Instance.GetSound("rope creaks 4");
		_soundRopeLadder = SoundMusicComponent.Instance.GetSound("Ladder Brian step");
		_soundLadder = SoundMusicComponent.Instance.GetSound("Ladder Brian");
		_hero = InteractivesComponent.Instance.GetHero(true);
		_heroHang = InteractivesComponent.Instance.GetInteractiveObject("brian_hang").Actor;
		_heroLadder = InteractivesComponent.Instance.GetInteractiveObject("brian_ladder").Actor;
		_packIndex = 0;
		_heroHang.SetTexturePack(_packs[0]);
		_heroHang.Animate = true;
		_heroHang.TimeBetweenFrame = _swingAnimationSpeed[0];
		_swingIndices = _swingIndicesPerPack[0];
		_heroLadder.SetTexturePack(TexturePackManager.Instance.GetTexturePack("hero_hang_ladder"));
		_heroHanging = true;
		_heroOnLadder = false;
		// Footstep sounds are muted for the scene and restored in ExitCustomMap.
		_originalWalkSound = _hero.WalkingSound;
		_hero.WalkingSound = null;
		_originalSprintSound = _hero.SprintingSound;
		_hero.SprintingSound = null;
		// The real hero stays invisible at the hang point; _heroHang and _heroLadder are what the
		// player sees.
		_hero.SetPosition(256f, _minY, true);
		_hero.Zones.UpdateCoordinates();
		_hero.SetCurrentOrientation(OrientationType.LEFT, true);
		_hero.WalkSpeed = game.interaction.behaviour.SpeedType.NORMAL.WalkSpeed;
		_hero.Visible = false;
		_poison = InteractivesComponent.Instance.GetInteractiveObject("poison").Actor;
		_poison.Visible = false;
		_poison.TimeBetweenFrame = 80;
		bool damaged = false;
		// Each run tests the hero's zones against the poison's zones and removes 5 life on
		// overlap; damaged is reset at the end of every run.
		timer.TimerComponent.Instance.AddTimedCallback(1000, -1, true, false, delegate
		{
			if (!damaged)
			{
				damaged = game.zone.Zones.IsZonesColliding(_hero.Zones, 0, 0, _poison.Zones, 0, 0);
			}
			if (damaged)
			{
				_hero.ChangeLife(_poison, -5);
			}
			damaged = false;
		});
		// Sets _startFlag after 2000 ms; until then Update keeps forcing input off.
		timer.TimerComponent.Instance.AddTimedCallback(2000, -1, true, false, delegate
		{
			_startFlag = true;
		});
		game.input.InputComponent.Instance.Inputable = false;
		base.InitCustomMap();
	}

	public override void Update(int elapsedMilliseconds)
	{
		if (_startFlag && game.input.InputComponent.Instance.Inputable)
		{
			// One-time start: restart the looping swing in pack 0 and show the poison.
			if (!_startFlag2)
			{
				_startFlag2 = true;
				_heroHang.SetTexturePack(_packs[0]);
				_heroHang.Animate = true;
				_heroHang.TimeBetweenFrame = _swingAnimationSpeed[0];
				_heroHang.Loop = true;
				_heroHang.LoopCount = -1;
				_poison.Visible = true;
			}
			// The poison starts rising once the hero leaves pack 0, through a single WalkUp vector
			// (speed 0.015, duration 30000).
			if (!_poisonMoving && _packIndex > 0)
			{
				_poisonMoving = true;
				WalkActionMoveVector moveVector = new WalkActionMoveVector(game.action.GameAction.WalkUpAction, 0.015f, 30000L);
				_poison.MoveVectors.Add(moveVector);
			}
			game.action.GameAction nextWalkAction = _hero.NextWalkAction;
			if (_heroHanging)
			{
				// While hanging, the hero is pinned and input only sets orientation; resetting
				// NextWalkAction to DummyAction keeps the hero from walking.
				_hero.SetPosition(256f, _minY, true);
				if (nextWalkAction == game.action.GameAction.WalkLeftAction)
				{
					// A left press is a swing attempt that OnNewFrame counts only if it lands on a
					// swing frame.
					_swingMore = true;
				}
				if (nextWalkAction == game.action.GameAction.WalkUpAction)
				{
					_hero.SetCurrentOrientation(OrientationType.UP);
				}
				if (nextWalkAction == game.action.GameAction.WalkDownAction)
				{
					_hero.SetCurrentOrientation(OrientationType.DOWN);
				}
				if (nextWalkAction == game.action.GameAction.WalkLeftAction)
				{
					_hero.SetCurrentOrientation(OrientationType.LEFT);
				}
				if (nextWalkAction == game.action.GameAction.WalkRightAction)
				{
					_hero.SetCurrentOrientation(OrientationType.RIGHT);
				}
				_hero.NextWalkAction = game.action.GameAction.DummyAction;
			}
			if (_heroOnLadder)
			{
				// Up plays the climb animation forward and down plays it reversed, each stopping
				// at its end frame; with no input the animation stops.
				if (nextWalkAction == game.action.GameAction.WalkUpAction && _heroLadder.CurrentFrame != _heroLadder.FrameCount - 1)
				{
					_heroLadder.AnimationReversed = false;
					_heroLadder.Animate = true;
				}
				else if (nextWalkAction == game.action.GameAction.WalkDownAction && _heroLadder.CurrentFrame != 0)
				{
					_heroLadder.AnimationReversed = true;
					_heroLadder.Animate = true;
				}
				else
				{
					_heroLadder.Animate = false;
				}
				// The ladder sound is started and stopped to follow the animation state.
				if (_heroLadder.Animate && !SoundMusicComponent.Instance.IsSoundPlayingForSprite(_soundLadder, _heroLadder))
				{
					SoundMusicComponent.Instance.Play(_soundLadder, _heroLadder);
				}
				if (!_heroLadder.Animate && SoundMusicComponent.Instance.IsSoundPlayingForSprite(_soundLadder, _heroLadder))
				{
					SoundMusicComponent.Instance.Stop(_soundLadder, _heroLadder);
				}
				// Keep the hero on the ladder column with y clamped to 565 to 700.
				_hero.SetPosition(_ladderX, _hero.Y, true);
				if (_hero.Y < (float)_minY)
				{
					_hero.SetPosition(_ladderX, _minY, true);
				}
				else if (_hero.Y > (float)_maxY)
				{
					_hero.SetPosition(_ladderX, _maxY, true);
				}
			}
		}
		if (!_startFlag)
		{
			game.input.InputComponent.Instance.Inputable = false;
		}
		base.Update(elapsedMilliseconds);
		// At pack 0, OnNewFrame runs on every update, so a left press is checked even when the
		// frame does not advance.
		if (!game.input.InputComponent.Instance.Inputable || !_heroHanging)
		{
			return;
		}
		if (_packIndex == 0 || _heroHang.CurrentFrame != _currentFrame)
		{
			_currentFrame = _heroHang.CurrentFrame;
			OnNewFrame();
		}
	}

	private void OnNewFrame()
	{
		if (!_heroHanging)
		{
			return;
		}
		// Grabbing needs two visits to frame 5 of pack 4: the first sets _grab and a later one
		// switches to the ladder.
		if (_packIndex == _packs.Length - 2 && _heroHang.CurrentFrame == 5)
		{
			if (_grab)
			{
				_packIndex++;
				_heroOnLadder = true;
				_heroHanging = false;
				_heroHang.SetTexturePack(_packs[_packIndex]);
				_heroHang.Loop = false;
				_heroLadder.Enabled = true;
				_heroLadder.Loop = false;
				_heroLadder.Visible = true;
				_heroLadder.Animate = false;
				// Stop the rope creaks on the hanging actor before playing the rope-to-ladder
				// sound.
				SoundMusicComponent.Instance.Stop(_heroHang);
				SoundMusicComponent.Instance.Play(_soundRopeLadder, _heroLadder);
				_hero.SetPosition(_ladderX, _minY, true);
			}
			else
			{
				_grab = true;
			}
		}
		// Only swing packs 0 to 4 take part; after the grab _packIndex is 5 and this block is
		// skipped.
		if (_packIndex <= _packs.Length - 2)
		{
			bool flag = false;
			for (int i = 0; i < _swingIndices.Length; i++)
			{
				if (_swingIndices[i] == _heroHang.CurrentFrame)
				{
					flag = true;
					break;
				}
			}
			// Example: in pack 1 ({0,1,2,7}), a left press that lands on frame 2 counts. Once
			// _swingCount reaches 4, the next frame 0 moves to pack 2, which needs a total of 5.
			if (flag && _swingMore)
			{
				_swingCount++;
			}
			_swingMore = false;
			if (_swingCount >= _swingIndices.Length)
			{
				_swingToNewPack = true;
			}
			// Frame 0 ends a swing cycle: promote if enough swings were counted, otherwise drop
			// one pack. The result is clamped to 0 to 4, so pack 0 without a swing computes -1 and
			// stays at 0.
			if (_heroHang.CurrentFrame == 0)
			{
				if (_swingToNewPack)
				{
					_packIndex++;
				}
				else
				{
					_packIndex--;
				}
				_swingToNewPack = false;
				if (_packIndex < 0)
				{
					_packIndex = 0;
				}
				else if (_packIndex >= _packs.Length - 1)
				{
					_packIndex = _packs.Length - 2;
				}
				_heroHang.SetTexturePack(_packs[_packIndex]);
				_swingIndices = _swingIndicesPerPack[_packIndex];
				_heroHang.TimeBetweenFrame = _swingAnimationSpeed[_packIndex];
				// Each swing pack from 1 to 4 replaces the hanging actor's sound with its own rope
				// creak; pack 0 only stops rope creak 1 if it is playing.
				if (_packIndex == 0)
				{
					if (SoundMusicComponent.Instance.IsSoundPlayingForSprite(_soundRope1, _heroHang))
					{
						SoundMusicComponent.Instance.Stop(_heroHang);
					}
				}
				else if (_packIndex == 1)
				{
					SoundMusicComponent.Instance.Stop(_heroHang);
					SoundMusicComponent.Instance.Play(_soundRope1, _heroHang);
				}
				else if (_packIndex == 2)
				{
					SoundMusicComponent.Instance.Stop(_heroHang);
					SoundMusicComponent.Instance.Play(_soundRope2, _heroHang);
				}
				else if (_packIndex == 3)
				{
					SoundMusicComponent.Instance.Stop(_heroHang);
					SoundMusicComponent.Instance.Play(_soundRope3, _heroHang);
				}
				else if (_packIndex == 4)
				{
					SoundMusicComponent.Instance.Stop(_heroHang);
					SoundMusicComponent.Instance.Play(_soundRope4, _heroHang);
				}
			}
		}
	}

	public override void ExitCustomMap()
	{
		Hero hero = _hero;
		// Restore the footstep sounds saved in InitCustomMap.
		hero.WalkingSound = _originalWalkSound;
		hero.SprintingSound = _originalSprintSound;
		hero.WalkSpeed = game.interaction.behaviour.SpeedType.NORMAL.WalkSpeed;
		base.ExitCustomMap();
	}
}
