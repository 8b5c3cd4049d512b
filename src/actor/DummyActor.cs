using game.interactive;
using game.util;

namespace game.actor
{
    /// <summary>
    /// A default dummy actor bound to a solid interactive object.
    /// It is used when an interactive object requests for its linked actor, to prevent null pointer case.
    /// </summary>
    public class DummyActor : Actor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DummyActor() : base("dummy-" + RandomUtil.Rand.NextDouble().ToString(), -1, -1, 0)
        {
            // The object is built with this actor as its owner and marked solid before being
            // assigned, so the two link back to each other.
            InteractiveObject interactiveObject = new InteractiveObject(this);
            interactiveObject.SetSolid(true);
            InteractiveObject = interactiveObject;
        }
    }
}
