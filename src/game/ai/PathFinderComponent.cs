/*
 * Keeps a single, lazily created queue of path-finding requests and starts their searches from the
 * per-frame Update. Callers add a request through AddTargetActor or AddTargetTile, which builds a
 * pooled PathFindingAction and appends it to the list. Each Update starts at most one waiting
 * action, either on a background Task or inline, and only while fewer than MaxThread searches are
 * counted as running. Finished actions are then returned to their pool. The running count is
 * shared with the background tasks and guarded by _threadCountLock. Reset aborts whatever is
 * queued or running, waits up to about three seconds, and then empties the queue.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.common;
using game.component;
using game.logger;
using game.pool;
using Microsoft.Xna.Framework;

namespace game.ai
{
    /// <summary>
    ///     Process pathfinding requests.
    /// </summary>
    public class PathFinderComponent : MonogameComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PathFinderComponent));

        /// <summary>
        /// Cap on searches counted as running at once, compared with _threadCount before each
        /// launch. Update also starts no more than one action per call, so raising this value only
        /// matters when earlier searches are still running.
        /// </summary>
        public static int MaxThread = 1;
        /// <summary>
        /// When false, Update calls PathFindingAction.Start directly, so the whole search blocks
        /// the frame on the calling thread.
        /// </summary>
        private static bool _threaded = true;
        /// <summary>
        /// Reusable actions, shared by every instance. The reset callback runs
        /// PathFindingAction.Reset, which clears the request and hands back any pathfinder the
        /// action still holds.
        /// </summary>
        private static readonly PoolQ<PathFindingAction> PathActionPool = PoolManager.Instance.GetPoolQ("PathFinderComponent_PathActions", 4, new PoolObjectBuilderImpl<PathFindingAction>(() => new PathFindingAction()
            ,
            (PathFindingAction action) =>
            { return action.Reset(); }));

        /// <summary>
        /// Pending, running and finished actions in insertion order. Update visits them front to
        /// back, so earlier requests are launched first. An entry stays here until Update sees it
        /// Done.
        /// </summary>
        private readonly List<PathFindingAction> _pathActions;

        /// <summary>
        /// Public because PathFindingAction.Start takes a pathfinder from this pool and
        /// EndPathFinder returns it.
        /// </summary>
        public static readonly PoolQ<AStarPathFinder> PathFinderPool = PoolManager.Instance.GetPoolQ("PathFinderComponent_Pathfinders", 4, new PoolObjectBuilderImpl<AStarPathFinder>(() => new AStarPathFinder()
            ,
            (AStarPathFinder pathfinder) =>
            { return pathfinder.Reset(); }));

        /// <summary>
        /// Searches launched but not yet finished. Update increments it on launch and the launched
        /// closure decrements it, both under _threadCountLock.
        /// </summary>
        private int _threadCount;
        private readonly object _threadCountLock = new object();

        /// <summary>
        /// Lazy builds the single instance on first access to Instance; the private constructor
        /// prevents any other instance.
        /// </summary>
        private static readonly Lazy<PathFinderComponent> Lazy = new Lazy<PathFinderComponent>(()=> new PathFinderComponent());

        public static PathFinderComponent Instance => Lazy.Value;

        private PathFinderComponent()
        {
            _pathActions = new List<PathFindingAction>();
        }

        public override void Update(GameTime gameTime)
        {
            // Set once an action is launched in this pass. Every later waiting action in the same
            // pass falls into the logging branch, so one Update starts at most one search.
            var currentActionSkipped = false;
            for (var i = 0; i < _pathActions.Count; i++)
            {
                var pathAction = _pathActions[i];
                // Running or finished actions are left alone here; finished ones are removed by
                // the second loop.
                if (pathAction.Done || pathAction.Computing)
                {
                    Logger.Debug(
                        "Ongoing path action #{3} in progress for actor {0} ( state : {1}computing - {2}done)",
                        pathAction.ActorId, (pathAction.Computing ? "" : "not "),
                        pathAction.Done ? "" : "not ",
                        pathAction.Id);
                }
                else
                {
                    if (_threadCount < MaxThread && !currentActionSkipped)
                    {
                        // The actor is looked up again by id, so the start position is the actor's
                        // tile at launch time, not at request time.
                        var actor = InteractivesComponent.Instance.GetInteractiveObject(pathAction.ActorId).Actor;
                        // After Setup, PreviousTilePosition is MathUtils.PointNull, so a new
                        // action passes this test unless the actor stands on that very point. An
                        // action whose actor is still on the recorded tile is not launched and
                        // stays queued.
                        if (!pathAction.Computing && (pathAction.PreviousTilePosition.X != actor.TileX ||
                                                      pathAction.PreviousTilePosition.Y != actor.TileY))
                        {
                            pathAction.PreviousTilePosition.X = actor.TileX;
                            pathAction.PreviousTilePosition.Y = actor.TileY;
                            // The slot is taken before the search is launched, so the closure's
                            // decrement can never run ahead of this increment.
                            lock (_threadCountLock)
                            {
                                _threadCount++;
                            }
                            Logger.Debug(
                                "Computing path START for {0} from [{1}:{2}] to [{3}:{4}] (thread {5}/{6})",
                                pathAction.ActorId,
                                pathAction.PreviousTilePosition.X, pathAction.PreviousTilePosition.Y,
                                pathAction.TargetTilePosition.X, pathAction.TargetTilePosition.Y,
                                _threadCount, MaxThread);
                            // Runs the search and then frees the slot. Start sets Done, which lets
                            // a later Update remove the action.
                            Action action = () =>
                            {
                                pathAction.Start();
                                lock (_threadCountLock)
                                {
                                    // Reset can set the count to zero while a search is still
                                    // running; this guard keeps the late decrement from driving it
                                    // below zero.
                                    if (_threadCount > 0)
                                    {
                                        _threadCount--;
                                    }
                                }
                                Logger.Debug("Computing path action  #{1} DONE for {0}",
                                    pathAction.ActorId, pathAction.Id);
                            };

                            if (_threaded)
                            {
                                // Update does not wait for the Task. Progress is seen on later
                                // frames only through the action's Computing and Done flags.
                                new System.Threading.Tasks.Task(() => { action(); }).Start();
                            }
                            else
                            {
                                action();
                            }

                            currentActionSkipped = true;
                        }
                    }
                    else
                    {
                        // Reached both when every slot is taken and when an action has already
                        // been launched in this pass; either way this action only logs and stays
                        // queued.
                        Logger.Debug("No thread left for pathfinding action #{1} for actor {0}.",
                            pathAction.ActorId, pathAction.Id);
                        if (_pathActions.Count > 1)
                        {
                            Logger.Debug("Current path findings in progress :");
                        }
                        for (var j = 0; j < _pathActions.Count; j++)
                        {
                            var pa = _pathActions[j];
                            if (pa.Done || pa.Computing)
                            {
                                Logger.Debug(
                                    "- Path action #{3} in progress for actor {0} ( state : {1}computing - {2}done)",
                                    pa.ActorId, (pa.Computing ? "" : "not "),
                                    pa.Done ? "" : "not ",
                                    pa.Id);
                            }
                        }
                        Logger.Debug("--------------------------");
                    }
                }
            }

            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (var i = _pathActions.Count - 1; i >= 0; i--)
            {
                var pathAction = _pathActions[i];
                if (pathAction.Done)
                {
                    Logger.Debug("Removing DONE path action #{1} for actor {0}", pathAction.ActorId, pathAction.Id);
                    // Handed back before it is removed; the pool's reset callback clears the
                    // action and returns its pathfinder.
                    PathActionPool.GiveBack(pathAction);
                    _pathActions.RemoveAt(i);
                }
            }
        }

        public override void Reset()
        {
            if (_pathActions.Count > 0)
            {
                Logger.Info("Resetting ongoing path actions");

                // Abort all actions
                for (var i = 0; i < _pathActions.Count; i++)
                {
                    // Abort flags the action and, if a pathfinder is held, aborts it too. A queued
                    // action that never started only gets the flag.
                    _pathActions[i].Abort();
                }

                // Then wait for all to be aborted (or a max time is reached)
                var maxTimeToWait = 3000;
                var stateChanged = true;
                for (var t = 0; stateChanged && t < maxTimeToWait; t += 50)
                {
                    Logger.Info("Waiting for all actions to abort");
                    stateChanged = false;
                    for (var i = 0; i < _pathActions.Count; i++)
                    {
                        var pa = _pathActions[i];
                        // Aborting is cleared only at the end of PathFindingAction.Start, so a
                        // launched action counts as unsettled until its search returns.
                        if (pa.Aborting || pa.Computing)
                        {
                            Logger.Info(
                                "- Not yet aborted action #{3} for actor {0} ( state : {1}computing - {2}done)",
                                pa.ActorId, (pa.Computing ? "" : "not "), pa.Done ? "" : "not ", pa.Id);
                            stateChanged = true;
                        }
                    }

                    System.Threading.Thread.Sleep(50); // NOSONAR
                }

                if (stateChanged)
                {
                    /*
                     * Here, we try to clean the state for the next level.
                     * During level browsing, the whole pool was discarded for the next area.
                     * But for now we rely on simple pools and keep the existing ones.
                     * So we have to pay attention to not disturb them when returning actions to them.
                     * We hope here that there are no adverse effects (maybe collect one object while another is already inside the pool)
                     */
                    Logger.Error("Not able to abort all actions during an acceptable time, aborting and hoping for the best : ");
                    for (var i = 0; i < _pathActions.Count; i++)
                    {
                        var pa = _pathActions[i];
                        Logger.Error(
                            "- Removing not yet aborted action #{3} for actor {0} ( state : {1}computing - {2}done)",
                            pa.ActorId, (pa.Computing ? "" : "not "), pa.Done ? "" : "not ", pa.Id);
                        // Only this timeout branch hands the actions back to PathActionPool; the
                        // success branch clears the list without GiveBack.
                        PathActionPool.GiveBack(pa);
                    }

                    Logger.Error("-------");
                }
                else
                {
                    Logger.Info("All actions aborted");
                }

                _pathActions.Clear();
            }

            lock (_threadCountLock)
            {
                // Set to zero so searches that are still running cannot block launches after the
                // reset; the guard in the closure keeps their late decrements from going below
                // zero.
                _threadCount = 0;
            }
        }

        public PathFindingAction AddTargetActor(Actor actor, Actor targetActor, IPathListener pathListener)
        {
            // The Point.Zero tile is unused when targetActor is set. If targetActor is null,
            // AddTarget falls back to the tile overload and the target becomes tile Point.Zero.
            return AddTarget(actor, targetActor, Point.Zero, pathListener);
        }

        public PathFindingAction AddTargetTile(Actor actor, Point targetTilePosition, IPathListener pathListener)
        {
            return AddTarget(actor, null, targetTilePosition, pathListener);
        }

        private PathFindingAction AddTarget(Actor actor, Actor targetActor, Point targetTilePosition,
            IPathListener pathListener)
        {
            // A null actor queues nothing and returns null.
            if (actor != null)
            {
                Logger.Debug("Adding new path action for actor {0}", actor.Id);

                if (_pathActions.Count == 0)
                {
                    Logger.Debug(" - no other ongoing path actions");
                }
                else
                {
                    // printing actions already existing :
                    for (var i = 0; i < _pathActions.Count; i++)
                    {
                        var pa = _pathActions[i];
                        Logger.Debug(
                            " - ongoing path action #{3} in progress for actor {0} ( state : {1}computing - {2}done)",
                            pa.ActorId, (pa.Computing ? "" : "not "), pa.Done ? "" : "not ",
                            pa.Id);
                    }
                }

                Logger.Debug("---------", actor.Id);

                // At most one request per actor is kept. A running one blocks the new request, a
                // waiting one is replaced by it, and a finished one is left for Update to remove.
                var currentExistingAction = CheckExistingActionForActor(actor);
                if (currentExistingAction != null)
                {
                    if (currentExistingAction.Computing)
                    {
                        Logger.Debug(
                            "A computing pathfinding action already exists for actor {0} - discarding the incoming one",
                            currentExistingAction.ActorId);
                        // The caller receives null, and no listener is registered for the
                        // discarded request.
                        return null;
                    }

                    // A waiting action is removed and recycled. The new one is appended at the end
                    // of the list, so the request loses its earlier place in the queue.
                    if (!currentExistingAction.Done)
                    {
                        // Remove current queued action and replace by the new one
                        Logger.Debug(
                            "A pathfinding action already in queue exists for actor {0} - discarding the old one with id #{3} ( state : {1}computing - {2}done)",
                            currentExistingAction.ActorId, (currentExistingAction.Computing ? "" : "not "),
                            currentExistingAction.Done ? "" : "not ",
                            currentExistingAction.Id);
                        _pathActions.Remove(currentExistingAction);
                        PathActionPool.GiveBack(currentExistingAction);
                    }
                }

                // Setup does not clear Computing or Done; it relies on the pool's reset callback
                // having cleared them.
                var action = PathActionPool.Get();
                if (targetActor != null)
                {
                    // Records the target actor's id and its tile at this moment; the target tile
                    // is not refreshed if that actor moves later.
                    action.Setup(actor, targetActor);
                }
                else
                {
                    action.Setup(actor, targetTilePosition);
                }

                action.PathListener = pathListener;
                _pathActions.Add(action);

                return action;
            }

            return null;
        }

        private PathFindingAction CheckExistingActionForActor(Actor actor)
        {
            // Checking if an action already exists to get same BASIC priority for pathfinding
            for (var i = _pathActions.Count - 1; i >= 0; i--)
            {
                var pathAction = _pathActions[i];
                if (pathAction.ActorId == actor.Id)
                {
                    return pathAction;
                }
            }

            return null;
        }
    }
}
