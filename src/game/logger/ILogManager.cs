using System;

namespace game.logger
{
    public interface ILogManager
    {
        Logger GetLogger(Type type);

        Logger GetLogger(String name);

        bool IsOff { get; }

        bool IsTrace { get; }

        bool IsDebug { get; }

        bool IsInfo { get; }

        bool IsWarn { get; }

        bool IsError { get; }

        void SetToOff();

        void SetToTrace();

        void SetToDebug();

        void SetToInfo();

        void SetToWarn();

        void SetToError();
    }
}
