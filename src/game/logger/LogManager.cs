/*
 * Static facade that routes every logger request, level query and level change to a single
 * replaceable ILogManager, which starts as a SimpleLogManager.
 */
namespace game.logger
{

    public abstract class LogManager
    {

        /// <summary>
        /// Public and mutable: assigning another ILogManager redirects every later call made
        /// through this class. Nothing here synchronizes the swap.
        /// </summary>
        public static ILogManager Manager = new SimpleLogManager();

        public static Logger GetLogger(System.Type type)
        {
            return Manager.GetLogger(type);
        }

        public static Logger GetLogger(string name)
        {
            return Manager.GetLogger(name);
        }

        /// <summary>
        /// Each level property reads the current Manager at call time, so it reflects a replaced
        /// manager or a level set through the SetTo methods.
        /// </summary>
        public static bool IsOff { get { return Manager.IsOff; } }
        public static bool IsTrace { get { return Manager.IsTrace; } }
        public static bool IsDebug { get { return Manager.IsDebug; } }
        public static bool IsInfo { get { return Manager.IsInfo; } }
        public static bool IsWarn { get { return Manager.IsWarn; } }
        public static bool IsError { get { return Manager.IsError; } }

        public static void SetToOff()
        {
            Manager.SetToOff();
        }

        public static void SetToTrace()
        {
            Manager.SetToTrace();
        }

        public static void SetToDebug()
        {
            Manager.SetToDebug();
        }

        public static void SetToInfo()
        {
            Manager.SetToInfo();
        }

        public static void SetToWarn()
        {
            Manager.SetToWarn();
        }

        public static void SetToError()
        {
            Manager.SetToError();
        }

    }

}
