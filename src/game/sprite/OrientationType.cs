/*
 * Pseudo-enum of four grid directions, each holding a unit vector with y pointing up and an angle
 * computed once at construction. Opposite and neighbouring directions are computed lazily and
 * cached. The constructor is private, so the set stays at the four static instances. Lookups
 * compare against those instances with ==, and they return null for anything else.
 */
using System;
using game.util;

namespace game.sprite
{
    public class OrientationType : EnumPseudo
    {
        /// <summary>
        /// Unit vectors: UP is (0, 1), DOWN (0, -1), LEFT (-1, 0) and RIGHT (1, 0).
        /// </summary>
        public static OrientationType UP = new OrientationType("UP", 0, 1);
        public static OrientationType DOWN = new OrientationType("DOWN", 0, -1);
        public static OrientationType LEFT = new OrientationType("LEFT", -1, 0);
        public static OrientationType RIGHT = new OrientationType("RIGHT", 1, 0);
        /// <summary>
        /// Must stay after the four fields above: static initializers run in text order, so moving
        /// this line above them would fill it with nulls.
        /// </summary>
        public static OrientationType[] Values = { UP, DOWN, LEFT, RIGHT };

        private readonly string _name;
        private readonly int _xOrientation;
        private readonly int _yOrientation;
        /// <summary>
        /// Angle from the positive x axis, fixed at construction.
        /// </summary>
        private float _radian;
        /// <summary>
        /// This and the next two fields are filled on the first call of the matching parameterless
        /// getter and reused afterwards.
        /// </summary>
        private OrientationType _opposedOrientation;
        private OrientationType _nextClockwiseOrientation;
        private OrientationType _nextCounterClockwiseOrientation;
        
        private OrientationType(string name, int x, int y)
        {
            _name = name;
            _xOrientation = x;
            _yOrientation = y;
            // Works here because _xOrientation and _yOrientation are assigned on the lines above.
            _radian = GetRadianFromOrientation(this);
        }

        /// <summary>
        /// Case-insensitive lookup; any unmatched name returns DOWN, and a null name throws when
        /// ToLowerInvariant is called.
        /// </summary>
        public static OrientationType Get(string name)
        {
            name = name.ToLowerInvariant();

            switch (name)
            {
                case "up":
                    return UP;

                case "down":
                    return DOWN;

                case "left":
                    return LEFT;

                case "right":
                    return RIGHT;

                default:
                    return DOWN;
            }
        }

        public int GetXOrientation()
        {
            return _xOrientation;
        }

        public int GetYOrientation()
        {
            return _yOrientation;
        }

        public static float GetRadianFromOrientation(OrientationType orientationType)
        {
            // Atan2(y, x) gives RIGHT 0, UP π/2, LEFT π and DOWN -π/2.
            return (float)Math.Atan2(orientationType.GetYOrientation(), orientationType.GetXOrientation());
        }

        /// <summary>
        /// Maps the argument and ignores the instance it is called on; any other value, including
        /// null, gives null.
        /// </summary>
        public OrientationType GetOpposedOrientation(OrientationType orientationType)
        {
            if (orientationType == UP)
            {
                return DOWN;
            }
             
            if (orientationType == DOWN)
            {
                return UP;
            }
            
            if (orientationType == LEFT)
            {
                return RIGHT;
            }
            
            if (orientationType == RIGHT)
            {
                return LEFT;
            }

            return null;
        }
        
        public OrientationType GetOpposedOrientation()
        {
            if (_opposedOrientation == null)
            {
                _opposedOrientation = GetOpposedOrientation(this);
            }

            return _opposedOrientation;
        }
        
        /// <summary>
        /// Clockwise with y pointing up: UP to RIGHT, RIGHT to DOWN, DOWN to LEFT, LEFT to UP.
        /// </summary>
        public OrientationType GetNextClockwiseOrientation(OrientationType orientationType)
        {
            if (orientationType == UP)
            {
                return RIGHT;
            }
             
            if (orientationType == DOWN)
            {
                return LEFT;
            }
            
            if (orientationType == LEFT)
            {
                return UP;
            }
            
            if (orientationType == RIGHT)
            {
                return DOWN;
            }

            return null;
        }
        
        public OrientationType GetNextClockwiseOrientation()
        {
            if (_nextClockwiseOrientation == null)
            {
                _nextClockwiseOrientation = GetNextClockwiseOrientation(this);
            }

            return _nextClockwiseOrientation;
        }
        
        /// <summary>
        /// The reverse of the clockwise cycle: UP to LEFT, LEFT to DOWN, DOWN to RIGHT, RIGHT to
        /// UP.
        /// </summary>
        public OrientationType GetNextCounterClockwiseOrientation(OrientationType orientationType)
        {
            if (orientationType == UP)
            {
                return LEFT;
            }
             
            if (orientationType == DOWN)
            {
                return RIGHT;
            }
            
            if (orientationType == LEFT)
            {
                return DOWN;
            }
            
            if (orientationType == RIGHT)
            {
                return UP;
            }

            return null;
        }
        
        public OrientationType GetNextCounterClockwiseOrientation()
        {
            if (_nextCounterClockwiseOrientation == null)
            {
                _nextCounterClockwiseOrientation = GetNextCounterClockwiseOrientation(this);
            }

            return _nextCounterClockwiseOrientation;
        }

        public float GetRadian()
        {
            return _radian;
        }

        public bool IsUp()
        {
            return this == UP;
        }
        
        public bool IsDown()
        {
            return this == DOWN;
        }
        
        public bool IsRight()
        {
            return this == RIGHT;
        }
        
        public bool IsLeft()
        {
            return this == LEFT;
        }

        /// <summary>
        /// IsVertical and IsHorizontal split the four values into two disjoint pairs.
        /// </summary>
        public bool IsVertical()
        {
            return IsUp() || IsDown();
        }

        public bool IsHorizontal()
        {
            return IsLeft() || IsRight();
        }
        
        public string Name => _name;

        public override string ToString()
        {
            return _name;
        }
    }
}
