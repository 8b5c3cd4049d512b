/*
 * Tracks whether the "toad" character has spotted someone and exposes that to scripts. Update sets
 * _detected once toad's Watch has a spotted being inside its detect zone. The ON_DETECT event
 * reports the flag, and RESET_DETECT clears it so detection can fire again. "toad2" is made solid
 * only if it is present.
 */
using game.actor;
using game.component;
using game.fsm;
using game.fsm.behaviour;
using game.interaction;
using game.interaction.action.advanced;
using game.interaction.behaviour;
using game.interaction.evnt;
using game.interactive;
using game.logger;

namespace game.level.custo
{
	public class Map_10_Management : CustomMap
	{
		private bool _detected;
		private InteractiveCharacter? _toad;

		/// <summary>
		/// Event test whose Test returns the map's _detected flag; Init makes it non-repeating with
		/// Timer 10 and reports success.
		/// </summary>
		private class InnerJavaEventTest : JavaEventTest
		{
			public InnerJavaEventTest(Map_10_Management map)
			{
				this._map = map;
			}

			public override bool Init(InteractionContainer parentJavaEvent)
			{
				this.ParentJavaEvent = parentJavaEvent;
				this.Repeat = false;
				this.Timer = 10;
				return true;
			}

			public override bool Test()
			{
				return _map._detected;
			}

			private readonly Map_10_Management _map;
		}

		public Map_10_Management()
		{
			CustomActions["RESET_DETECT"] = new JavaActionExec<JavaAction, Actor>(
				(action, actor) =>
				{
					this._detected = false;
					action.ResolveChildActions(actor, null);
				}
			);
			CustomEvents["ON_DETECT"] = new Map_10_Management.InnerJavaEventTest(this);
		}

		public override void InitCustomMap()
		{
			_toad = (InteractiveCharacter)InteractivesComponent.Instance.GetInteractiveObject("toad");
			_toad.SetSolid(true);
			_detected = false;
			if (InteractivesComponent.Instance.GetInteractiveObject("toad2") is InteractiveCharacter toad2)
			{
				toad2.SetSolid(true);
			}
			base.InitCustomMap();
		}

		public override void Update(int elapsedMilliseconds)
		{
			// Once _detected is true, checking stops until RESET_DETECT clears it.
			if (_toad != null && _toad.Enabled && !_detected)
			{
				Watch watch = ((Being)_toad.Actor).BehaviourStateMachine.Watch;
				if (watch != null && watch.SpottedBeing != null && watch.IsInDetectZone)
				{
					_detected = true;
				}
			}
			base.Update(elapsedMilliseconds);
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_10_Management));
	}
}
