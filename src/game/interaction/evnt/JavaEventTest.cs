/*
 * Couples a test with an event container: Init records the container, and Resolve runs Test and,
 * only when it passes, resolves that container with the stored Activator and a null activated
 * actor. The lambda-based implementation treats a missing init or test function as false.
 */
using System;
using game.actor;

namespace game.interaction.evnt {
    public abstract class JavaEventTest {
        public InteractionContainer ParentJavaEvent;
        public bool Repeat;
        public int Timer;

        public Actor Activator;

        public abstract bool Init(InteractionContainer parentJavaEvent);
        public abstract bool Test();

        /// <summary>
        /// Init must have run first, since a passing test resolves ParentJavaEvent; the test result
        /// is returned so callers can see whether the event fired.
        /// </summary>
        public bool Resolve() {
            var test = Test();
            if (test)
                ParentJavaEvent.Resolve(Activator, null);
            return test;
        }
    }

    public class JavaEventTestImpl : JavaEventTest {
        private Func<bool> _initFunc;
        private Func<bool> _testFunc;

        public JavaEventTestImpl(bool repeat, int timer, Func<bool> initFunc, Func<bool> testFunc) {
            Repeat = repeat;
            Timer = timer;
            _initFunc = initFunc;
            _testFunc = testFunc;
        }

        public override bool Init(InteractionContainer parentJavaEvent) {
            ParentJavaEvent = parentJavaEvent;
            return _initFunc != null && _initFunc();
        }

        public override bool Test() {
            return _testFunc != null && _testFunc();
        }
    }
}
