using Microsoft.Xna.Framework;

using game.action;
using game.ai;
using game.actor;
using game.component;
using game.fsm.core;
using game.logger;
using game.sprite;
using game.util;
using game.zone;
using game.interactive;

namespace game.fsm.behaviour
{
	/// <summary>
	/// Walking to the target
	/// </summary>
	public class BehaviourStateWalkTarget : BehaviourStateWalkBase, IPathListener
	{
		/// <summary>
		/// Check if an incomplete calculated path is usable (better doing something than nothing)
		/// </summary>
		/// <remarks>
		/// there are some cases (to go to the telephone) where the path cannot be fully calculated, because the
		/// target position is not walkable. Setting this to true lets the actor use the available part of the path
		/// </remarks>
		protected internal bool UseIncompletePath;

		/// <summary>
		/// is true when no usable Path was calculated.
		/// </summary>
		protected internal bool NoPathFound;
		// the state to go to when blocked
		private readonly BehaviourStateWalkBlocked _stateBlocked;

		private Path _path;

		private bool _timeoutIfBlocked;

		private int _backFromBlockedCount;

		private int _lastTimeCheckedPath;

		private bool _computing;

		/// <summary>
		/// the node we are walking to
		/// </summary>
		protected internal Point CurrentTargetNode;

		private readonly Zones _nodeZones;

		// the actor we are targeting
		private Actor _targetActor;

		// are we stopping around the actor we are targeting or in him
		protected internal bool StopAroundTargetActor;

		// are we stick to the actor
		protected internal bool StickToTargetActor;

		// the target X position
		protected internal int TargetPositionX;

		// the target Y position
		protected internal int TargetPositionY;

		// the tile X of the target
		private int _targetTileX;

		// The tile Y of the target
		private int _targetTileY;

		private bool _tileChanged;

		private int _currentTileX;

		private int _currentTileY;

		/// <summary>
		/// the action to play
		/// </summary>
		protected internal GameAction NextAction = null;

		// the  previously orientation
		private OrientationType _previousOrientation;

		//  the   time in miliseconds since orientation changed
		private long _lastTimeChangeOrientation;

		// the in-between time for changing orientation after orientation swith during walk
		private readonly int _timeMiniChangeOrientation = 350;

		/// <summary> 
		/// How long to wait before checking again the path validity (because the hero could have disappear)
		/// </summary>
		private readonly int _timeWaitCheckedPath = 200;

		//calculate alternate route when blocked - experimental
		private bool _smartLogic = true;


		/**
		 * constructor
		 */
		public BehaviourStateWalkTarget(BehaviourState parentState) : this(parentState.StateMachine, parentState.IsWatchingState)
		{
		}

		public BehaviourStateWalkTarget(BehaviourStateMachine parentStateMachine, bool isWatchingState) : base(parentStateMachine, isWatchingState)
		{
			// by default using incomplete path
			UseIncompletePath = true;

			// define the state to use when blocked
			_stateBlocked = new BehaviourStateWalkBlocked(this);

			// add this state to the parent state machine
			StateMachine.AddState(_stateBlocked);
			SetTransition(BehaviourTransitions.BLOCKED, _stateBlocked);
			_stateBlocked.SetTransition(BehaviourTransitions.TIMEOUT, this);

			// the path to use for walking
			_path = new Path();

			// the default zones
			_nodeZones = new PathNode().Zones;
		}

		public override bool OnEntry(IState previousState)
		{
			// reset the current target node
			CurrentTargetNode = MathUtils.PointNull;

			// no need to compute a path when already close enough to the target
			if (StopAroundTargetActor && IsCloseEnough())
			{
				Logger.Debug("Close enough to the target, no need to compute the path");
			}
			else
			{
				// compute a new path
				ComputePath();
			}

			// init values used to check if tile changed
			_currentTileX = Parent.TileX;
			_currentTileY = Parent.TileY;

			// no action to send yet
			NextAction = null;
			_previousOrientation = Parent.CurrentOrientation;
			_lastTimeChangeOrientation = _timeMiniChangeOrientation;

			// check if we are coming from blocked state
			if (previousState is BehaviourStateWalkBlocked)
			{
				_backFromBlockedCount++;

				Logger.Debug("Back from blocked count = {0}", _backFromBlockedCount.ToString());
			}
			else
			{
				// reset back from blocked count
				_backFromBlockedCount = 0;
			}

			_timeoutIfBlocked = previousState is BehaviourStateWalkAround || _backFromBlockedCount > 0;
			_lastTimeCheckedPath = _timeWaitCheckedPath;

			return base.OnEntry(previousState);
		}

		public override bool OnExit(IState nextState)
		{
			// clean pathPoints when necessary
			CleanPathNodes();

			// reset the back from count when not going to blocked state
			if (!(nextState is BehaviourStateWalkBlocked))
			{
				_backFromBlockedCount = 0;
			}

			// remove any reference to the target actor
			_targetActor = null;

			return base.OnExit(nextState);
		}

		public override bool OnUpdate(int elapsedMilliseconds)
		{
			if (IsWatchingState)
			{
				// in watching mode we return FALSE if we have to take the hero out of ennemy's sight (the hero is running behind an ennemy)
				if (base.OnUpdate(elapsedMilliseconds))
				{
					return false;
				}
			}
			else
			{
				// else we watch the hero no matter it's position
				base.OnUpdate(elapsedMilliseconds);
			}

			// debug the path (only if the game draws debug shapes)
			if (Game.DrawDebug)
			{
				_path.DebugDrawPath();
			}

			return UpdateWalk(elapsedMilliseconds);
		}

		protected override bool UpdateWalk(int elapsedMilliseconds)
		{
			if (StickToTargetActor)
			{
				// we follow the actor
				Parent.SetPosition(TargetBeing.Zones[0].CenterX, TargetBeing.Zones[0].CenterY, true);
				return true;
			}

			// update orientation time and check if a new path is required because orientation has changed too fast
			if (_previousOrientation == Parent.CurrentOrientation)
			{
				_lastTimeChangeOrientation += elapsedMilliseconds;
			}
			else
			{
				_previousOrientation = Parent.CurrentOrientation;
				_lastTimeChangeOrientation = 0;
			}

			if (Parent.WalkSpeed == 0)
			{
				// we cannot walk, no use looking for something
				return false;
			}

			// wait for the path to be found by the path finder system
			if (!_computing)
			{
				// check if the path to the target node is already computed
				if (CurrentTargetNode == MathUtils.PointNull)
				{
					if (StopAroundTargetActor)
					{
						if (!IsCloseEnough())
						{
							OnNodeChange();
						}
					}
					else
					{
						// no node so move to the node
						OnNodeChange();
					}
				}
				else
				{
					// checking if we are close enough
					if (StopAroundTargetActor && IsCloseEnough())
					{
						return true;
					}

					// checking if an Action is possible with the target actor (for example: target hard key on the phone)
					if (_targetActor != null && Parent is Hero)
					{
						InteractiveObject activableActor = ((Hero) Parent).ActivableInteractiveObject;
						if (activableActor != null && activableActor.Actor == _targetActor)
						{
							StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
							((Hero) Parent).ActivateObject(activableActor);
							return true;
						}
					}

					// check if tile changed
					_tileChanged = _currentTileX != Parent.TileX || _currentTileY != Parent.TileY;

					if (_tileChanged)
					{
						// refresh tile changed
						_currentTileX = Parent.TileX;
						_currentTileY = Parent.TileY;
						OnTileChange();
					}

					// are we too fast?
					if (Zones.ContainsPoint(_nodeZones, 0, 0, Parent.Zones[0].CenterX, Parent.Zones[0].CenterY))
					{
						OnNodeChange();
					}
					else
					{
						bool blocked = false;
						// are we going slower than expected?
						if (NextAction != null && IsBlocked)
						{
							// on the last node: skip it when already reached or not reachable
							if (_path.Count == 1 && (Zones.Intersect(_nodeZones, 0, 0, Parent.Zones, 0, 0) || !Parent.TestIfPositionPossible(CurrentTargetNode.X, CurrentTargetNode.Y)))
							{
								NextAction = null;
								OnNodeChange();
							}
							else
							{
								blocked = true;
							}
						}

						if (blocked)
						{
							if (_path.Count > 0)
							{
								if (_timeoutIfBlocked)
								{
									// we cannot move because of something mix path - end the control
									StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
									return true;
								}

								// we cannot move because of something - try to find way out
								StateMachine.TriggerTransition(BehaviourTransitions.BLOCKED);
								return false;
							}

							// error but not blocking
							StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
							return true;
						}

						// check blocking in-between the path
						bool checkPath = false;
						_lastTimeCheckedPath += elapsedMilliseconds;
						if (_lastTimeCheckedPath >= _timeWaitCheckedPath)
						{
							checkPath = true;
							_lastTimeCheckedPath -= _timeWaitCheckedPath;
						}

						Zone actorZone = Parent.Zones[0];

						if (checkPath && _path.Count > 1)
						{
							//from last to first, jump over obstacles if no walking being
							for (int j = _path.Count - 1; j > 0; j--)
							{
								if (j < _path.Count)
								{
									Point node = _path[j];

									if (!_path.IsNodeLocked(node))
									{
										int limit = 96; //3 squares
										int xDiff = System.Math.Abs(actorZone.CenterX - node.X);
										if (xDiff <= limit)
										{
											int yDiff = System.Math.Abs(actorZone.CenterY - node.Y);
											if (yDiff <= limit)
											{
												if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent,
													    actorZone, node.X, node.Y))
												{
													while (CurrentTargetNode != node && _path.Count > 0)
													{
														OnNodeChange();
													}
												}
											}
										}
									}
								}
							}
						}

						// check path with obstacle
						if (CurrentTargetNode != MathUtils.PointNull)
						{
							if (checkPath && _smartLogic)
							{
								// if Way is clear
								if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent, actorZone,
									    CurrentTargetNode.X, CurrentTargetNode.Y))
								{
									NextAction = Parent.CalculateWalkActionToTarget(CurrentTargetNode.X, CurrentTargetNode.Y);
								}
								else
								{
									if (_path.Count <= 1)
									{
										bool remove = false;
										if (!Parent.TestIfPositionPossible(CurrentTargetNode.X, CurrentTargetNode.Y))
										{
											if (StopAroundTargetActor && TargetBeing != null)
											{
												CurrentTargetNode.X = (int) TargetBeing.CenterX;
												CurrentTargetNode.Y = (int) TargetBeing.CenterY;
											}

											if ((int) System.Math.Sqrt(System.Math.Pow(actorZone.CenterX - CurrentTargetNode.X, 2) +
											                           System.Math.Pow(actorZone.CenterY - CurrentTargetNode.Y, 2)) < 64)
											{
												//get closer
												int absPointX = CurrentTargetNode.X;
												int absPointY = CurrentTargetNode.Y;

												int iterations = 10;
												float diffPosX = (CurrentTargetNode.X - actorZone.CenterX) / (float) iterations;
												float diffPosY = (CurrentTargetNode.Y - actorZone.CenterY) / (float) iterations;

												remove = true;

												for (int i = 0; i < iterations; i++)
												{
													CurrentTargetNode.X = (int) (absPointX - diffPosX * i);
													CurrentTargetNode.Y = (int) (absPointY - diffPosY * i);

													if (Parent.TestIfPositionPossible(CurrentTargetNode.X, CurrentTargetNode.Y))
													{
														remove = false;
														break;
													}
												}

												if (remove)
												{
													CurrentTargetNode.X = absPointX;
													CurrentTargetNode.Y = absPointY;
												}
											}
										}

										if (!remove && Zones.Intersect(Parent.Zones, 0, 0, _nodeZones, 0, 0))
										{
											remove = true;
										}

										if (remove)
										{
											//new point can be reached, update current node and look for alternate walk
											OnNodeChange();

											return false;
										}
									}

									//way is BLOCKED (actor inside!)
									int walkXAltString = actorZone.CenterX + (CurrentTargetNode.X - actorZone.CenterX) / 2;
									int walkYAltString = actorZone.CenterY + (CurrentTargetNode.Y - actorZone.CenterY) / 2;

									int walkXAlt = actorZone.CenterX + (CurrentTargetNode.X - actorZone.CenterX) / 3;
									int walkYAlt = actorZone.CenterY + (CurrentTargetNode.Y - actorZone.CenterY) / 3;

									int walkX = actorZone.CenterX, walkY = CurrentTargetNode.Y;
									int walkX2 = CurrentTargetNode.X, walkY2 = actorZone.CenterY;

									int alt = -1;

									// try four alternate routes
									// - 2-step straight
									if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent, actorZone, walkXAltString, walkYAltString))
									{
										alt = 0;
									}
									else if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent, actorZone, walkXAlt, walkYAlt))
									{
										// - 3-step straight
										alt = 1;
									}
									else if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent, actorZone, walkX, walkY))
									{
										// - two possible paddings to adjust diagonal walking
										alt = 2;
									}
									else if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent, actorZone, walkX2, walkY2))
									{
										alt = 3;
									}

									if (alt >= 0)
									{
										int finalX = 0;
										int finalY = 0;

										switch (alt)
										{
											case 1:
											{
												finalX = walkXAlt;
												finalY = walkYAlt;
												break;
											}
											case 2:
											{
												finalX = walkX;
												finalY = walkY;
												break;
											}
											case 3:
											{
												finalX = walkX2;
												finalY = walkY2;
												break;
											}
											default: //case 0
											{
												finalX = walkXAltString;
												finalY = walkYAltString;
												break;
											}
										}

										//insert a new node
										Point loopback = new Point(finalX, finalY);
										_path.Insert(0, loopback);
										_path.SetNodeLocked(loopback); //don't jump over this node, we need it!
										CurrentTargetNode = loopback;

										//move the "node" zone
										_nodeZones.BaseX = CurrentTargetNode.X;
										_nodeZones.BaseY = CurrentTargetNode.Y;
										_nodeZones.UpdateCoordinates();

										NextAction = Parent.CalculateWalkActionToTarget(loopback.X, loopback.Y);
									}
									else
									{
										OnNodeChange();
									}
								}
							}
							else
							{
								NextAction = Parent.CalculateWalkActionToTarget(CurrentTargetNode.X, CurrentTargetNode.Y);
							}
						}
					}
				}
			}

			// check orientation changed WARNING just for Walk actions - typed ones, not from loopback
			if ((_lastTimeChangeOrientation < _timeMiniChangeOrientation) && NextAction != null && NextAction.IsWalkAction)
			{
				OrientationType orientationToChange = Parent.CalculateBestOrientationFromWalkAction(NextAction);

				if (orientationToChange != null && orientationToChange != _previousOrientation)
				{
					// determine in-between orientation between the two cardinals
					// (previousOrientation,orientationToChange)
					if (_previousOrientation == OrientationType.LEFT)
					{
						if (NextAction == GameAction.WalkUpAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkUpLeftAction;
						}
						else if (NextAction == GameAction.WalkDownAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkDownLeftAction;
						}
					}
					else if (_previousOrientation == OrientationType.RIGHT)
					{
						if (NextAction == GameAction.WalkUpAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkUpRightAction;
						}
						else if (NextAction == GameAction.WalkDownAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkDownRightAction;
						}
					}
					else if (_previousOrientation == OrientationType.UP)
					{
						if (NextAction == GameAction.WalkRightAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkUpRightAction;
						}
						else if (NextAction == GameAction.WalkLeftAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkUpLeftAction;
						}
					}
					else if (_previousOrientation == OrientationType.DOWN)
					{
						if (NextAction == GameAction.WalkRightAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkDownRightAction;
						}
						else if (NextAction == GameAction.WalkLeftAction)
						{
							// go mid way to change orientation smoothly
							NextAction = GameAction.WalkDownLeftAction;
						}
					}

					// as we change the required action, we change the next orientation
					orientationToChange = Parent.CalculateBestOrientationFromWalkAction(NextAction);
				}
			}

			// send the Walk action
			StateMachine.SendAction(NextAction, false);

			return true;
		}

		/// <summary>
		/// Check if we are close enough to the target, several case possible: 
		/// * beside fighting being
		/// * beside target - actor (for example: target hard key on the phone)
		/// </summary>
		/// <returns></returns>
		private bool IsCloseEnough()
		{
			Actor target = null;
			if (_targetActor != null)
			{
				target = _targetActor;
			}
			else if (TargetBeing != null)
			{
				target = TargetBeing;
			}

			return target != null && (System.Math.Abs(Parent.Zones[0].CenterX - target.Zones[0].CenterX) <=
			                          (Parent.Zones[0].Width / 2 + target.Zones[0].Width / 2 + 40)) && !(System.Math.Abs(Parent.Zones[0].CenterY - target.Zones[0].CenterY) >
				(Parent.Zones[0].Height / 2 + target.Zones[0].Height / 2 + 40));

		}

		/// <summary>
		/// Called everytime the parent moves from one tile to another
		/// </summary>
		protected virtual void OnTileChange()
		{ }

		/// <summary>
		/// Called each time the walk node is changed
		/// </summary>
		protected void OnNodeChange()
		{
			// remove first node in path
			if (_path == null || _path.Count <= 1)
			{
				// no node path, end of the walk
				if (LogManager.IsDebug) Logger.Debug("Actor {0} walked to its target destination [{1}-{2}]", Parent.Id, _targetTileX, _targetTileY);
				StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
				return;
			}

			_path.RemoveAt(0);

			// then take next node as the current target
			CurrentTargetNode = _path[0];

			// move the "node" zone
			_nodeZones.BaseX = CurrentTargetNode.X;
			_nodeZones.BaseY = CurrentTargetNode.Y;
			_nodeZones.UpdateCoordinates();
		}

		/// <summary>
		/// set the state target with a being to follow
		/// </summary>
		/// <param name="targetActor"></param>
		/// <param name="around"></param>
		public void SetTargetActor(Actor targetActor, bool around)
		{
			int posX = (int) targetActor.X;
			int posY = (int) targetActor.Y;

			try
			{
				// get a better target
				Zones zones = targetActor.Zones;
				posX = zones[0].CenterX;
				posY = zones[0].CenterY;
			}
			catch (System.Exception)
			{ }

			// set position
			SetTargetPosition(posX, posY);

			// keep the being
			_targetActor = targetActor;

			// should we stop around the being or in its place
			StopAroundTargetActor = around;
		}

		/// <summary>
		/// set the state target with a given tile
		/// </summary>
		/// <param name="tileX"></param>
		/// <param name="tileY"></param>
		public void SetTargetTile(int tileX, int tileY)
		{
			// create a temp point and set the values
			_targetActor = null;
			StopAroundTargetActor = false;
			_targetTileX = tileX;
			_targetTileY = tileY;

			// compute the position from tile
			TargetPositionX = (int) ((_targetTileX + 0.5f) * 32f);
			TargetPositionY = (int) ((_targetTileY + 0.5f) * 32f);
		}

		/// <summary>
		/// set the state target with a given target X and Y
		/// </summary>
		/// <param name="targetX"></param>
		/// <param name="targetY"></param>
		public void SetTargetPosition(int targetX, int targetY)
		{
			// create a temp point and set the values
			_targetActor = null;
			StopAroundTargetActor = false;
			TargetPositionX = targetX;
			TargetPositionY = targetY;

			// compute the tile from position
			_targetTileX = TargetPositionX / 32;
			_targetTileY = TargetPositionY / 32;
		}

		/// <summary>
		/// Compute the walk path from actor (grid position) to the target position
		/// </summary>
		protected void ComputePath()
		{
			Logger.Debug("Required path computing for {0} from position [{1}:{2}]", Parent.Id, Parent.TileX, Parent.TileY);

			// request the path finding to the PathFinderComponent
			// depending on whether or not the hero is targeted only path computing to go where he is located or precisely beside him
			if (TargetBeing != null)
			{
				Logger.Debug("- path computing to target being : {0}", TargetBeing);

				PathFindingAction pathFindingAction = PathFinderComponent.Instance.AddTargetActor(Parent, TargetBeing, this);

				if (pathFindingAction != null)
				{
					// defined the target position and tile
					if (TargetBeing.Zones.Count > 0)
					{
						pathFindingAction.TargetPosition = new Point(TargetBeing.Zones[0].CenterX, TargetBeing.Zones[0].CenterY);
					}
					else
					{
						pathFindingAction.TargetPosition = new Point((int) TargetBeing.CenterX, (int) TargetBeing.Y);
					}
					pathFindingAction.TargetTilePosition = new Point(pathFindingAction.TargetPosition.X / 32, pathFindingAction.TargetPosition.Y / 32);
				}
			}
			else
			{
				if (LogManager.IsDebug) Logger.Debug("- path computing to target tile : {0}:{1}", _targetTileX, _targetTileY);

				// just to tile
				PathFindingAction pathFindingAction = PathFinderComponent.Instance.AddTargetTile(Parent, new Point(_targetTileX, _targetTileY), this);

				if (pathFindingAction != null)
				{
					// defined the target position and tile
					pathFindingAction.TargetPosition = new Point(TargetPositionX, TargetPositionY);
					pathFindingAction.TargetTilePosition = new Point(pathFindingAction.TargetPosition.X / 32, pathFindingAction.TargetPosition.Y / 32);
				}
			}

			// signal that actor is computing
			_computing = true;
		}

		#region IPathListener implementation

		/// <summary>
		/// Called when the path computing started
		/// </summary>
		public void StartComputing(PathFindingAction pathFindingAction)
		{
			Logger.Debug("Start computing path for {0}", Parent.Id);

			// signal that actor is computing
			_computing = true;
		}

		/// <summary>
		/// Called when the path computing is finished
		/// </summary>
		public void DoneComputing(Path pathResult)
		{
			try
			{
				Logger.Debug("Done computing path for {0}", Parent.Id);

				// make sure we are still alive
				if (!Parent.Alive)
				{
					Logger.Debug("Being died during path computing");

					NoPathFound = true;
					return;
				}

				// timeout if no path found
				if (pathResult == null)
				{
					Logger.Debug("No path found - Timeout");

					NoPathFound = true;

					StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
					return;
				}

				_path = pathResult;

				// if the path is fully calculated, don't use any heuristic
				if (_path.PathFound)
				{
					Logger.Debug("Path found");
					NoPathFound = false;
				}
				else if (UseIncompletePath && _path.Count > 1)
				{
					// if the path is not fully calculated, use at least the first tile
					// and see if we can continue walking to the destination
					Logger.Debug("Incomplete path found - but we still use it");
					NoPathFound = false;
				}
				else
				{
					// if the path is incomplete and we don't need to fix it
					Logger.Debug("Incomplete path found - we won't use it");
					NoPathFound = true;
					StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
					return;
				}

				// now we have the path we select the first node
				OnNodeChange();
			}
			finally
			{
				// signal that actor is done computing
				_computing = false;
			}
		}

		#endregion

		// clean the path nodes
		private void CleanPathNodes()
		{
			_path.PathFound = false;

			_path.Clear();
		}

		/// <summary>
		/// Gets or sets the readable name of this state
		/// </summary>
		public override string Name
		{
			get { return "Walk target"; }
		}

		/// <summary>
		/// Gets or sets the smart logic
		/// </summary>
		/// <value>The smart logic.</value>
		public bool SmartLogic
		{
			set { _smartLogic = value; }
			get { return _smartLogic; }
		}
	}
}
