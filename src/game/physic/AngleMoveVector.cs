/*
 * Moves along a fixed angle. MoveVector.Update handles timing and expiry and calls ComputeXMove
 * then ComputeYMove, which turn angle, speed and frame time into an x and y displacement.
 */
using System;
using game.logger;
using game.util;

namespace game.physic
{
    public class AngleMoveVector : MoveVector
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(AngleMoveVector));

        private float _radian;
        private float _coeff;

        public AngleMoveVector()
        {
        }

        public AngleMoveVector(float radian, float speed, bool singleFrame) : base(singleFrame)
        {
            _radian = radian;
            Speed = speed;
        }

        public AngleMoveVector(float radian, float speed, long duration) : base(duration)
        {
            _radian = radian;
            Speed = speed;
        }

        public override float[] Update(int elapsedMilliseconds)
        {
            // An expired vector gets speed zero, so when reused it stays still until Speed is set
            // again; base Update then returns a zero move.
            if (Expired)
            {
                // Reset Speed for next use
                Speed = 0;
            }

            return base.Update(elapsedMilliseconds);
        }

        public override float ComputeXMove(int elapsedMilliseconds)
        {
            // The coefficient scales the last partial frame: with 8 ms left and a 16 ms frame it
            // is 0.5, so the move covers only the remaining time. For example, angle 0, Speed 0.2
            // and 16 ms with coefficient 1 give an x move of 3.2 and a y move of 0.
            _coeff = Duration < elapsedMilliseconds ? (float)Duration / elapsedMilliseconds : 1;
            float computeXMove = (float)(Math.Cos(_radian) * Speed * _coeff * elapsedMilliseconds);
            if (computeXMove != 0 && MathUtils.IsZero(computeXMove))
            {
                computeXMove = 0;
            }

            return computeXMove;
        }

        public override float ComputeYMove(int elapsedMilliseconds)
        {
            // Reuses the coefficient set by ComputeXMove, which base Update always calls first.
            float computeYMove = (float)(Math.Sin(_radian) * Speed * _coeff * elapsedMilliseconds);
            if (computeYMove != 0 && MathUtils.IsZero(computeYMove))
            {
                computeYMove = 0;
            }

            return computeYMove;
        }

        public float Radian
        {
            get
            {
                return _radian;
            }
            set
            {
                _radian = value;
            }
        }

        public override String ToString()
        {
            return string.Format("Vector : Move:[{0}:{1}] - radian:{2} - speed:{3} - duration:{4} - expired:{5} ({6})", Move[0], Move[1], Radian, Speed, Duration, Expired, base.ToString());
        }
    }
}
