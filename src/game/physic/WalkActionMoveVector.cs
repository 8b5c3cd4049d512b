/*
 * Moves along a walk action: the action's x and y orientation, scaled by speed and frame time,
 * gives the displacement, and diagonal moves are reduced by a shared factor. Timing, expiry, and
 * the order of ComputeXMove then ComputeYMove come from MoveVector.Update.
 */
using System;
using game.action;
using game.common;
using game.logger;
using game.util;

namespace game.physic
{
    public class WalkActionMoveVector : MoveVector
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(WalkActionMoveVector));

        private GameAction _walkAction;
        private float _coeff;
        /// <summary>
        /// Static, so every walk vector shares this diagonal scale of 0.7.
        /// </summary>
        private static float _diagFactor = 0.7f;

        public WalkActionMoveVector()
        {
        }

        public WalkActionMoveVector(GameAction walkAction, float speed, bool singleFrame) : base(singleFrame)
        {
            _walkAction = walkAction;
            Speed = speed;
        }

        public WalkActionMoveVector(GameAction walkAction, float speed, long duration) : base(duration)
        {
            _walkAction = walkAction;
            Speed = speed;
        }

        public override float[] Update(int elapsedMilliseconds)
        {
            // An expired vector gets speed zero, so when reused it starts from rest until Speed is
            // set again.
            if (Expired)
            {
                // Reset Speed for next use
                Speed = 0;
            }
            // Computed here before base Update, and again in ComputeXMove, which sees Duration
            // after a single-frame vector has set it to the frame time.
            _coeff = Duration < elapsedMilliseconds ? (float)Duration / elapsedMilliseconds : 1;
            return base.Update(elapsedMilliseconds);
        }

        public override float ComputeXMove(int elapsedMilliseconds)
        {
            _coeff = Duration < elapsedMilliseconds ? (float)Duration / elapsedMilliseconds : 1;
            // A missing action is replaced by GameAction.DummyAction on first use, and the
            // replacement stays stored.
            if (_walkAction == null)
            {
                _walkAction = GameAction.DummyAction;
            }
            // Example with XOrientation 1 on a diagonal action, Speed 0.2, 16 ms and coefficient
            // 1: 1 * 0.2 * 1 * 16 * 0.7 gives 2.24. Values that MathUtils.IsZero treats as zero
            // are snapped to 0.
            float computeXMove = _walkAction.XOrientation * Speed * _coeff * elapsedMilliseconds * (_walkAction.IsDiagonal ? _diagFactor : 1);
            if (computeXMove != 0 && MathUtils.IsZero(computeXMove))
            {
                computeXMove = 0;
            }

            return computeXMove;
        }

        public override float ComputeYMove(int elapsedMilliseconds)
        {
            if (_walkAction == null)
            {
                _walkAction = GameAction.DummyAction;
            }
            // Uses the coefficient left by ComputeXMove, which base Update calls first.
            float computeYMove = _walkAction.YOrientation * Speed * _coeff * elapsedMilliseconds * (_walkAction.IsDiagonal ? _diagFactor : 1);
            if (computeYMove != 0 && MathUtils.IsZero(computeYMove))
            {
                computeYMove = 0;
            }
            return computeYMove;
        }

        public GameAction WalkAction
        {
            get
            {
                return _walkAction;
            }
            set
            {
                _walkAction = value;
            }
        }

        public override String ToString()
        {
            return string.Format("Vector : Move:[{0}:{1}] - Walk GameAction:{2} - speed:{3} - duration:{4} - expired:{5} ({6})", Move[0], Move[1], _walkAction, Speed, Duration, Expired, base.ToString());
        }
    }
}
