/*
 * Starts or stops the frame animation of the actor behind the object found by id, using the loop
 * count, frame delay and direction read from XML. Resolve writes these settings onto the actor,
 * puts the current frame at the first or last frame, and refreshes its texture. For a positive
 * loop count the base resolve is deferred to a one-shot completion callback on the actor;
 * otherwise it runs at once. With a null id or no matching object, the base resolve is not called
 * at all.
 */
using game.expression;
using game.interactive;
using game.logger;
using game.sprite;
using game.timer;
using game.xml;

namespace game.interaction.action.actor
{
    public class ActorAnimate : InteractionAction
	{
		
		private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorAnimate));

		public string Id;
		
		public int Loop;
		
		public int TimeBetweenFrame;
		
		public bool Reverse;
		
		public int LoopCount;

        /// <summary>
        /// Kept in a field so the completion lambda can reach the actor later; another Resolve on
        /// the same instance overwrites it.
        /// </summary>
        private InteractiveObject _interactiveObject;
		
		public ActorAnimate()
			: base(InteractionActionType.ACTOR_ANIMATE)
		{
		}

		public override void Resolve(global::game.actor.Actor activator, global::game.actor.Actor activated)
		{
			if (Id != null) 
			{
				_interactiveObject = GetInteractiveObjectForId(Id, activator, activated);
				if (_interactiveObject != null) 
				{
					_interactiveObject.Actor.TimeBetweenFrame = TimeBetweenFrame;
					// Loop -1 means endless looping and any count above 1 also sets the loop flag;
					// a Loop of 1 plays once without it.
					_interactiveObject.Actor.Loop = Loop == -1 || Loop > 1;
					_interactiveObject.Actor.LoopCount = Loop;
					// A Loop of 0, the XML default, switches animation off, but the frame is still
					// reset and the texture refreshed below.
					_interactiveObject.Actor.Animate = 0 != Loop;
					// Reversed playback starts from the last frame: with a FrameCount of 6,
					// CurrentFrame becomes 5.
					_interactiveObject.Actor.CurrentFrame = Reverse ? _interactiveObject.Actor.FrameCount - 1 : 0;
					_interactiveObject.Actor.AnimationReversed = Reverse;
					_interactiveObject.Actor.UpdateTexture();
					if (Loop > 0)
                    {
                        // The callback clears itself before resolving, so a later end of animation
                        // on the same actor does not resolve this action a second time.
                        _interactiveObject.Actor.AnimationDoneCallback = () =>
                        {
                            _interactiveObject.Actor.AnimationDoneCallback = null;
                            base.Resolve(activator, activated);
                        };
                    }
					else
					{
						// For Loop 0 or a negative count no completion callback is set, so the
						// base resolve runs immediately.
						base.Resolve(activator, activated);
					}
				}
			}
		}
		
		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID, null);
			// A missing loop attribute gives 0, which leaves the actor unanimated.
			Loop = node.GetIntAttribute("loop", 0);
			TimeBetweenFrame = node.GetIntAttribute("time_frame", 0);
            Reverse = node.GetBoolAttribute("reverse", false);
        }
	}
}
