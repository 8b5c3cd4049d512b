namespace game.logger
{

    public abstract class LogManager
    {

        public static ILogManager LogManagr = new SimpleLogManager();

        public static Logger GetLogger(System.Type type)
        {
            return LogManagr.GetLogger(type);
        }

        public static Logger GetLogger(string name)
        {
            return LogManagr.GetLogger(name);
        }

        public static bool IsOff { get { return LogManagr.IsOff; } }
        public static bool IsTrace { get { return LogManagr.IsTrace; } }
        public static bool IsDebug { get { return LogManagr.IsDebug; } }
        public static bool IsInfo { get { return LogManagr.IsInfo; } }
        public static bool IsWarn { get { return LogManagr.IsWarn; } }
        public static bool IsError { get { return LogManagr.IsError; } }

        public static void SetToOff()
        {
            LogManagr.SetToOff();
        }

        public static void SetToTrace()
        {
            LogManagr.SetToTrace();
        }

        public static void SetToDebug()
        {
            LogManagr.SetToDebug();
        }

        public static void SetToInfo()
        {
            LogManagr.SetToInfo();
        }

        public static void SetToWarn()
        {
            LogManagr.SetToWarn();
        }

        public static void SetToError()
        {
            LogManagr.SetToError();
        }

    }

}
