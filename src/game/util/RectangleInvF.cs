/*
 * A float rectangle where Y is the bottom edge and the top sits at Y + Height. Edges and center
 * are cached and rebuilt by Calculate whenever X, Y, Width or Height changes through a setter or
 * set. ReversedY only swaps what Top and Bottom return, while Intersects reads the cached fields
 * directly. As a struct it is copied on assignment, so setting properties on a copy leaves the
 * original unchanged.
 */
using Microsoft.Xna.Framework;

namespace game.util
	{
	public struct RectangleInvF
	    {
		// with stored C-cahed values for faster
		private float _x;
		private float _y;
		private float _width;
		private float _height;
		/// <summary>
		/// These cached values are correct only after Calculate has run for the current X, Y, Width
		/// and Height.
		/// </summary>
		private float _centerX;
		private float _centerY;
		private float _top;
		private float _left;
		private float _right;
		private float _bottom;

		/// <summary>
		/// The flag changes nothing but the Top and Bottom getters; the cached _top and _bottom
		/// always keep Y + Height and Y.
		/// </summary>
		private bool _reversedY; // allow user to have a rectangle which Y is inversed (due to XNA Y render changes from top-left to bottom-left)


		public RectangleInvF(
			float x,
			float y,
			float width,
			float height)
		    {
			// Every field of the struct is assigned before SetBounds is called; because all start
			// at zero, any non-zero input is seen as a change and triggers Calculate, and an
			// all-zero rectangle already has correct zero caches.
			_x = _y = _width = _height = _centerX = _centerY = _top = _left = _right = _bottom = 0f;
			_reversedY = false;
			SetBounds(x, y, width, height);
		    }


		public RectangleInvF(RectangleInvF rectangle)
		    {
			// Only position and size are copied, so ReversedY stays false even if the source had
			// it set.
			_x = _y = _width = _height = _centerX = _centerY = _top = _left = _right = _bottom = 0f;
			_reversedY = false;
			Set(rectangle);
		    }


		public void Calculate()
		    {
			// For x 10, y 20, width 30, height 40 this gives left 10, bottom 20, top 60, right 40
			// and center (25, 40).
			_left = _x;
			_bottom = _y;
			_top = _y + _height;
			_right = _x + _width;
			_centerX = _left + ( _width / 2.0f );
			_centerY = _bottom + ( _height / 2.0f );
		    }


		public void Set(RectangleInvF rectangle)
		    {
			set(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		    }


		/// <summary>
		/// All four values are scaled, so factor 2 on (1, 2, 3, 4) gives (2, 4, 6, 8).
		/// </summary>
		public void Set(
			RectangleInvF rectangle,
			float factor)
		    {
			set(rectangle.X * factor, rectangle.Y * factor, rectangle.Width * factor, rectangle.Height * factor);
		    }


		public void set(
			float x,
			float y,
			float width,
			float height)
		    {
			// The comparison is exact on floats, and Calculate is skipped when nothing changed.
			bool dirty = X != x || Y != y || Width != width || Height != height;
			_x = x;
			_y = y;
			_width = width;
			_height = height;

			// calculating points
			if ( dirty ) Calculate();
		    }


		public void SetBounds(
			float x,
			float y,
			float width,
			float height)
		    {
			set(x, y, width, height);
		    }


		/// <summary>
		/// Bottom follows the source's ReversedY, so a reversed source with Y 20 and height 40
		/// yields Y 60 here.
		/// </summary>
		public void SetBounds(RectangleInvF rectangle)
		    {
			set(rectangle.Left, rectangle.Bottom, rectangle.Width, rectangle.Height);
		    }


		public static bool operator ==(
			RectangleInvF left,
			RectangleInvF right)
		    {
			// Only the four stored values are compared, exactly; ReversedY is ignored.
			return left.X == right.X && left.Y == right.Y && left.Width == right.Width &&
				left.Height == right.Height;
		    }


		public static bool operator !=(
			RectangleInvF left,
			RectangleInvF right)
		    {
			return !( left == right );
		    }

		// convert it to a real RectangleF
		public RectangleF ToRectangleF()
		    {
			// The y passed is Y + Height, the top edge, so Y 20 and height 40 give a RectangleF at
			// y 60.
			return new RectangleF(X, Y + Height, Width, Height);
		    }


		#region Properties

		public float X
		    {
			get { return _x; }
			set
			    {
				// Each setter recomputes the caches only when the value actually changes.
				if ( _x == value ) return;
				_x = value;
				Calculate();
			    }
		    }


		public float Y
		    {
			get { return _y; }
			set
			    {
				if ( _y == value ) return;
				_y = value;
				Calculate();
			    }
		    }


		public float Width
		    {
			get { return _width; }
			set
			    {
				if ( _width == value ) return;
				_width = value;
				Calculate();
			    }
		    }


		public float Height
		    {
			get { return _height; }

			set
			    {
				if ( _height == value ) return;
				_height = value;
				Calculate();
			    }
		    }


		public float CenterX
		    {
			get { return _centerX; }
		    }


		public float CenterY
		    {
			get { return _centerY; }
		    }


		public float Left
		    {
			get { return _left; }
		    }


		public float Right
		    {
			get { return _right; }
		    }


		/// <summary>
		///     == Y + Height if ReversedY = false
		/// </summary>
		public float Top
		    {
			get { return _reversedY ? _bottom : _top; }
		    }


		/// <summary>
		///     == Y if ReversedY = false
		/// </summary>
		public float Bottom
		    {
			get { return _reversedY ? _top : _bottom; }
		    }


		public bool ReversedY
		    {
			get { return _reversedY; }
			set { _reversedY = value; }
		    }

		#endregion
		
		// checks if two rectangle intersects
		public bool IntersectsWith(RectangleInvF rect)
		    {
				return Intersects(this, rect);
		    }
		
		// checks if current rectangle contains given param. 
		public bool Contains(RectangleInvF rect)
		    {
			return Contains(this, rect);
		    }

		
		// checks if sourceRect intersects sourceRect2
		public static bool Intersects(RectangleInvF rect1, RectangleInvF rect2)
		    {
			// The cached _bottom and _top are used, so ReversedY has no effect, and rectangles
			// that only touch at an edge count as intersecting.
			return rect1.Left <= rect2.Right && rect2.Left <= rect1.Right &&
				rect1._bottom <= rect2._top && rect2._bottom <= rect1._top;
		    }
		
		// checks if rectangle1 fully contains rectangle2
		public static bool Contains(RectangleInvF rect1, RectangleInvF rect2)
		    {
			// Edges are inclusive, so a rectangle contains itself and any rectangle sharing its
			// border from the inside.
			return
					rect1.X <= rect2.X &&
					rect2.X + rect2.Width <= rect1.X + rect1.Width &&
					rect1.Y <= rect2.Y &&
					rect2.Y + rect2.Height <= rect1.Y + rect1.Height;
		    }

		// checks if left and right are equals with an int approximation
		public static bool EqualsInt(RectangleInvF left, RectangleInvF right)
		    {
				// Casting truncates toward zero, so 1.2 and 1.9 match, and so do -0.5 and 0.5.
				return (int)left.X == (int)right.X && (int)left.Y == (int)right.Y && (int)left.Width == (int)right.Width && (int)left.Height == (int)right.Height;
		    }
	    }
	}
