/*
 * Pulls the hero toward the mouth_pull object while attraction is on. The custom actions
 * MOUTH_ATTRACTION_START and MOUTH_ATTRACTION_STOP toggle _attracting. Update ramps an attraction
 * factor and steers one reused move vector at the mouth. When the mouth's state changes to goat,
 * every Goat03 shows its amulet expression.
 */
using System;
using System.Linq;
using game.action;
using game.actor;
using game.component;
using game.interaction.action.advanced;
using game.interactive;
using game.physic;
using game.persistence;
using game.logger;

namespace game.level.custo;

public class Map_04_HHRR_Mouth : CustomMap
{
	private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_04_HHRR_Mouth));

	private bool _attracting;

	private InteractiveObject _mouthInteractive;

	private float _attractionFactor;

	private float _minAttractionFactor;

	private float _maxAttractionFactor = 1f;

	private float _speedAttractionFactor = 0.001f;

	/// <summary>
	/// One vector is reused every update and added to the hero only once.
	/// </summary>
	private readonly AngleMoveVector _moveVector = new AngleMoveVector(0f, 0f, true);

	public Map_04_HHRR_Mouth()
	{
		CustomActions["MOUTH_ATTRACTION_START"] = delegate(JavaAction javaAction, Actor activator)
		{
			// The flag is flipped before the child actions run.
			_attracting = true;
			javaAction.ResolveChildActions(activator);
		};
		CustomActions["MOUTH_ATTRACTION_STOP"] = delegate(JavaAction javaAction, Actor activator)
		{
			_attracting = false;
			javaAction.ResolveChildActions(activator);
		};
	}

	public override void InitCustomMap()
	{
		_mouthInteractive = InteractivesComponent.Instance.GetInteractiveObject("mouth_pull");
		if (_mouthInteractive != null)
		{
			// Checks the goat state on each state change of mouth_pull.
			_mouthInteractive.AddInteractionToEvent(game.interaction.evnt.tile.TileEventType.ON_STATE_CHANGE, new game.interaction.action.advanced.LambdaAction(delegate(Actor activator)
			{
				SetAmuletExpressionVisible(_mouthInteractive);
			}));
		}
		base.InitCustomMap();
	}

	public override void Update(int elapsedMilliseconds)
	{
		if (_attracting)
		{
			// The factor grows by 0.001 per elapsed unit up to 1, so it reaches full strength
			// after 1000 ms of attraction.
			_attractionFactor += (float)elapsedMilliseconds * _speedAttractionFactor;
			if (_attractionFactor > _maxAttractionFactor)
			{
				_attractionFactor = _maxAttractionFactor;
			}
			Hero hero = InteractivesComponent.Instance.GetHero(true);
			float centerX = hero.Zones[0].CenterX;
			float centerY = hero.Zones[0].CenterY;
			float centerX2 = _mouthInteractive.Actor.Zones[0].CenterX;
			// Angle from the centre of the hero's first zone to the centre of the mouth's first
			// zone.
			float num = (float)Math.Atan2(_mouthInteractive.Actor.Zones[0].CenterY - centerY, centerX2 - centerX);
			_moveVector.Radian = num;
			_moveVector.ResetSingleFrameFlag();
			// Example: after 500 ms the factor is 0.5, giving a speed of 85 * 0.5 / 1000 = 0.0425.
			_moveVector.Speed = 85f * _attractionFactor / 1000f;
			// Clearing the single-frame and expired flags keeps the reused vector active.
			_moveVector.Expired = false;
			if (!hero.MoveVectors.Contains(_moveVector))
			{
				hero.MoveVectors.Add(_moveVector);
			}
		}
		else
		{
			// Stopping drops the factor back to its minimum (0), so the next pull ramps up again.
			_attractionFactor = _minAttractionFactor;
		}
		base.Update(elapsedMilliseconds);
	}

	private void SetAmuletExpressionVisible(InteractiveObject mouthInteractive)
	{
		if ("goat" == mouthInteractive.State)
		{
			InteractivesComponent.Instance.InteractiveObjects.Select((InteractiveObject o) => o.Actor).Where((Actor actor) => actor is Goat03).ToList()
				.ForEach(delegate(Actor actor)
				{
					((Goat03)actor).SetAmuletExpressionVisible(true);
				});
		}
	}
}
