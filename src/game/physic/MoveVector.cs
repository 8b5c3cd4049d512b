/*
 * Base for per-frame movement. Subclasses compute the x and y displacement, while Update manages
 * lifetime as either a remaining duration in milliseconds or a single frame, plus optional
 * slowdown. Each Update lets the subclasses read the remaining duration, then reduces it by the
 * elapsed time and marks the vector expired once duration or slowed speed reaches zero. The
 * returned two-element array is the same instance every call and is overwritten by the next one.
 */
using System;
using game.logger;

namespace game.physic
{
    public abstract class MoveVector
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MoveVector));

        private long _duration;
        private Boolean _expired;
        private Boolean _singleFrame;
        private Boolean _singleFrameFlag;
        private float _speed;
        private float _slowFactor = 0;
        private readonly float[] _move = new float[2];

        public MoveVector()
        {
            // A vector made with the parameterless constructor is expired and moves nothing until
            // a positive Duration or ResetSingleFrameFlag reactivates it.
            _expired = true;
        }


        public MoveVector(Boolean singleFrame) : this()
        {
            _singleFrame = singleFrame;
            _singleFrameFlag = singleFrame;
            // A single-frame vector starts active; with singleFrame false this constructor leaves
            // it expired.
            _expired = !singleFrame;
        }

        public MoveVector(long duration) : this()
        {
            _duration = duration;
            _expired = false;
        }

        public abstract float ComputeXMove(int elapsedMilliseconds);

        public abstract float ComputeYMove(int elapsedMilliseconds);

        public virtual float[] Update(int elapsedMilliseconds)
        {
            if (!_expired)
            {
                // The first update of a single-frame vector sets Duration to this frame's time, so
                // subclasses use a full frame and the subtraction below expires it: a 16 ms frame
                // gives Duration 16, then 0.
                if (_singleFrame && _singleFrameFlag) // Single move vector (ex : pushed entity)
                {
                    _singleFrameFlag = false; // One Shot
                    Duration = elapsedMilliseconds; // Allow compute move for one frame
                }
                _move[0] = ComputeXMove(elapsedMilliseconds);
                if (float.IsNaN(_move[0]))
                {
                    _move[0] = 0;
                }
                _move[1] = ComputeYMove(elapsedMilliseconds);
                if (float.IsNaN(_move[1]))
                {
                    _move[1] = 0;
                }

                // Example with Duration 40 and 16 ms frames: the remaining time goes 24, 8, then
                // -8. The vector expires on the third update, during which the subclasses see 8 ms
                // left.
                _duration -= elapsedMilliseconds;
                _expired = _duration <= 0;
                if (_slowFactor > 0)
                {
                    // Slowdown is per millisecond: Speed 0.3 with SlowFactor 0.01 over 16 ms
                    // becomes 0.14. At zero or below, the vector expires.
                    _speed -= _slowFactor * elapsedMilliseconds;
                    if (_speed <= 0)
                    {
                        _expired = true;
                    }
                }
            }
            else
            {
                _move[0] = 0;
                _move[1] = 0;
            }

            return _move;
        }

        public long Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                // Setting Duration also updates Expired, so a positive value reactivates the
                // vector and zero or less expires it.
                Expired = _duration <= 0;
            }
        }

        public float Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
            }
        }
        public bool SingleFrame
        {
            get
            {
                return _singleFrame;
            }
            set
            {
                _singleFrame = value;
            }
        }

        public void ResetSingleFrameFlag()
        {
            // Rearms a single-frame vector so the next Update moves it for one more frame.
            _singleFrameFlag = true;
            _expired = false;
        }

        public Boolean Expired
        {
            get
            {
                return _expired;
            }
            set
            {
                _expired = value;
            }
        }

        public float SlowFactor
        {
            get
            {
                return _slowFactor;
            }
            set
            {
                _slowFactor = value;
            }
        }

        public float[] Move
        {
            get
            {
                return _move;
            }
        }
    }
}
