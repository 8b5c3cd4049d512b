/*
 * Holds one pooled path request: who moves, where to, and the listener to tell.
 * PathFinderComponent fills it through Setup and later calls Start, either on a Task or inline.
 * Start takes an AStarPathFinder from the component's pool and runs a blocking STRICT search. It
 * then sets Done and passes the path to the listener unless Abort was called. The pathfinder stays
 * attached to the action until Reset, which the pool runs on return, hands it back.
 */
using game.actor;
using game.logger;
using game.pool;
using game.util;
using Microsoft.Xna.Framework;

namespace game.ai
{
    public class PathFindingAction
    {
        /// <summary>
        /// Shared by every instance. One counter numbers the objects ever built, the other numbers
        /// every Setup call across all of them.
        /// </summary>
        private static int _counterInstance;
        private static int _counterSetup;

        private static readonly Logger Logger = LogManager.GetLogger(typeof(PathFindingAction));

        private readonly int _instance;

        private int _count;
        /// <summary>
        /// Built in Setup as instance-setup. For example, object number 2 on the seventh Setup
        /// overall gets "2-6".
        /// </summary>
        public string Id;

        public string ActorId;

        public Point TargetPosition = MathUtils.PointNull;
        public string TargetActorId;
        public Point TargetTilePosition;
        /// <summary>
        /// Written by PathFinderComponent.Update when it launches the action; Setup and Reset set
        /// it back to MathUtils.PointNull.
        /// </summary>
        public Point PreviousTilePosition;
        /// <summary>
        /// Kept from Start until EndPathFinder, so that Abort can reach a search that is still
        /// running.
        /// </summary>
        private AStarPathFinder _pathFinder;
        public IPathListener PathListener;

        /* Tell that action has begun and should be done soon */
        public bool Computing;

        /* Tell that action has asked for stop */
        private bool _aborting;

        /* Tell that action has finished to run */
        public bool Done;

        /// <summary>
        /// Internal, so instances come from PathFinderComponent's pool builder.
        /// </summary>
        internal PathFindingAction()
        {
            _instance = _counterInstance++;
        }

        public PathFindingAction Setup(Actor actor, Actor targetActor)
        {
            // The target actor's current tile is copied here; later moves of that actor do not
            // change the target.
            TargetActorId = targetActor.Id;
            return Setup(actor, new Point(targetActor.TileX, targetActor.TileY));
        }

        public PathFindingAction Setup(Actor actor, Point targetTilePosition)
        {
            _count = _counterSetup++;
            Id = string.Format("{0}-{1}", _instance, _count);

            ActorId = actor.Id;
            TargetTilePosition = targetTilePosition;
            PreviousTilePosition = MathUtils.PointNull;
            Logger.Debug(
                "Setting up new path action #{3} in progress for actor {0} ( state : {1}computing - {2}done)",
                ActorId, (Computing ? "" : "not "), Done ? "" : "not ", Id);
            return this;
        }

        /// <summary>
        /// Used as the pool's reset callback. Id is not cleared, and the next Setup overwrites it.
        /// </summary>
        public PathFindingAction Reset()
        {
            ActorId = null;
            TargetActorId = null;
            TargetTilePosition = MathUtils.PointNull;
            PreviousTilePosition = MathUtils.PointNull;
            EndPathFinder();
            PathListener = null;
            Computing = false;
            _aborting = false;
            Done = false;

            return this;
        }

        public void Start()
        {
            // With no actor, the action is marked Done without searching, so Update removes it
            // without notifying the listener.
            if (ActorId == null)
            {
                Logger.Warn("Path action {0} has no parent actor.", Id);
                Computing = false;
                Done = true;
            }
            else
            {
                Computing = true;
                PathListener?.StartComputing(this);

                _pathFinder = PathFinderComponent.PathFinderPool.Get();
                _pathFinder.Set(this);
                // A blocking call that always uses PathRule.STRICT, whatever rule a caller might
                // want.
                var path = _pathFinder.FindPathToTarget(PathRule.STRICT);

                Logger.Debug("Path finding action #{3} in progress for actor {0} ( state : {1}computing - {2}done)",
                    ActorId, (Computing ? "" : "not "), Done ? "" : "not ", Id);

                // Done is set before the listener is notified, so Update on another thread can
                // already see the action as finished during DoneComputing.
                Computing = false;
                Done = true;
                // An Abort that comes before Start does not skip the search; it only suppresses
                // this callback.
                if (!_aborting)
                {
                    PathListener?.DoneComputing(path);
                }

                // The flag is cleared only here, so PathFinderComponent.Reset treats an aborted
                // action as pending until its search has returned.
                _aborting = false;
            }
        }

        public void Abort()
        {
            Logger.Debug("Aborting path action #{3} in progress for actor {0} ( state : {1}computing - {2}done)",
                ActorId, (Computing ? "" : "not "), Done ? "" : "not ", Id);
            _aborting = true;
            if (_pathFinder != null) _pathFinder.Abort();
        }

        public void EndPathFinder()
        {
            if (_pathFinder != null)
            {
                PathFinderComponent.PathFinderPool.GiveBack(_pathFinder);
                _pathFinder = null;
            }
        }

        public bool Aborting => _aborting;
    }
}
