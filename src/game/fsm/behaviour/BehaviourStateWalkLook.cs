/*
 * Keeps an actor turned toward a named actor without walking. FindTarget resolves the name from
 * the actor's WalkLook settings through InteractivesComponent. UpdateWalk runs at most once every
 * 300 ms and recomputes the facing from the two actors' positions when a clear line exists or the
 * settings allow seeing through. The state never sends a walk action, and UpdateWalk always
 * returns false.
 */
using System;

using game.actor;
using game.component;
using game.fsm.core;
using game.interaction.behaviour;
using game.interactive;
using game.sprite;

namespace game.fsm.behaviour;

/// <summary>
/// State when actor looks at an actor
/// </summary>
public class BehaviourStateWalkLook : BehaviourStateWalkBase
{
    private Actor _lookTarget;
    /// <summary>
    /// Set when the named object could not be found, so each throttled update calls FindTarget
    /// again.
    /// </summary>
    private bool _retry;
    private const int TimeBetweenUpdates = 300;
    /// <summary>
    /// Counts down to the next refresh; it is set only at construction and after each refresh, not
    /// on entry.
    /// </summary>
    private int _timeToUpdate = TimeBetweenUpdates;

    public BehaviourStateWalkLook(BehaviourStateMachine stateMachine, bool isWatchingState) : base(stateMachine, isWatchingState) { }

    public override bool OnEntry(IState previousState)
    {
        FindTarget();

        return base.OnEntry(previousState);
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (IsWatchingState)
        {
            // When the watching base update reports true, this frame skips the look refresh.
            if (base.OnUpdate(elapsedMilliseconds))
            {
                return false;
            }
        }
        else
        {
            base.OnUpdate(elapsedMilliseconds);
        }

        return UpdateWalk(elapsedMilliseconds);
    }

    protected override bool UpdateWalk(int elapsedMilliseconds)
    {
        _timeToUpdate -= elapsedMilliseconds;
        // Example: with 120 ms frames the countdown goes 180, 60, -60, so the facing is refreshed
        // on the third frame.
        if (_timeToUpdate > 0)
        {
            return false;
        }

        _timeToUpdate = TimeBetweenUpdates;

        if (_retry)
        {
            FindTarget();
        }

        var seeThrough = false;

        var walkLook = (WalkLook)Parent.Behaviour.Walk;
        if (walkLook != null)
        {
            seeThrough = walkLook.SeeThrough;
        }

        // Compute orientation
        if (_lookTarget != null && _lookTarget.Zones.Count > 0)
        {
            // Without see-through, the actor turns only when InteractivesComponent reports a clear
            // line between the two zone centres.
            if (seeThrough || InteractivesComponent.Instance.IsLineClearBetweenActors(Parent,
                                                        Parent.Zones[0].CenterX, Parent.Zones[0].CenterY,
                                                        _lookTarget, _lookTarget.Zones[0].CenterX,
                                                        _lookTarget.Zones[0].CenterY, 3,
                                                        true))
            {

                OrientationType orientationType;
                try
                {
                    orientationType = game.sprite.Orientation.CalculateOrientation(Parent.Zones[0].CenterX,
                                                                           Parent.Zones[0].CenterY, _lookTarget.Zones[0].CenterX, _lookTarget.Zones[0].CenterY);
                }
                catch (Exception)
                {
                    orientationType = game.sprite.Orientation.CalculateOrientation(Parent.CenterX,
                                                                           Parent.Y, _lookTarget.CenterX,
                                                                           _lookTarget.Y);

                }
                Parent.SetCurrentOrientation(orientationType);


            }
        }

        return false;
    }

    private void FindTarget()
    {
        var walkLook = (WalkLook)Parent.Behaviour.Walk;

        // With no LookTarget configured, neither _lookTarget nor _retry changes; a found object
        // clears the retry flag.
        if (walkLook is { LookTarget: not null })
        {
            var go = InteractivesComponent.Instance.GetInteractiveObject(walkLook.LookTarget);
            if (go != null)
            {
                _lookTarget = go.Actor;
                _retry = false;
            }
            else
            {
                _retry = true;
            }
        }
    }

    public override string Name
    {
        get { return "Look"; }
    }
}
