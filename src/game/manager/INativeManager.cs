using System;
using game.common;

namespace game.manager
{
    public interface INativeManager
    {
        bool Init(CommonGame game);

        void Update(int elapsedMilliseconds);

        string GetLanguage();

        DateTime GetTime();

        void Exit();
    }
}
