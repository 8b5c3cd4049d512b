namespace game.fsm.core
{
    /// <summary>
    /// A transition, finally nothing special about this class, you create transitions to trigger state changes in state machines.
    /// </summary>
    public class Transition : ITransition
    {
        private readonly string _name;

        /// <summary>
        /// Equals and GetHashCode are not overridden, so transition lookups match by reference. The
        /// same instance must be used in SetTransition and when triggering.
        /// </summary>
        protected Transition(string name)
        {
            _name = name;
        }

        public string Name => _name;

        public override string ToString()
        {
            return string.Format("{0} - {1}", _name, base.ToString());
        }
    }

    /// <summary>
    /// Transitions
    /// </summary>
    public abstract class Transitions
    {
        protected Transitions()
        {
            
        }
    }
}
