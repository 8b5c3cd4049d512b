/*
 * Builder used by the pools to create objects and to restore them when they are given back. The
 * delegate-based implementation forwards Build and Reset to the two functions passed to its
 * constructor.
 */
using System;

namespace game.pool {
	public abstract class PoolObjectBuilder<T> {
		protected internal abstract T Build();
		protected internal abstract T Reset(T obj);

	}
	public class PoolObjectBuilderImpl<T> : PoolObjectBuilder<T> {
		private Func<T> _buildFunc;
		private Func<T, T> _resetFunc;

		public PoolObjectBuilderImpl(Func<T> buildFunc, Func<T, T> resetFunc) {
			this._buildFunc = buildFunc;
			this._resetFunc = resetFunc;
		}

		protected internal override T Build() {
			return _buildFunc();
		}

		protected internal override T Reset(T obj) {
			return _resetFunc(obj);
		}
	}
}
