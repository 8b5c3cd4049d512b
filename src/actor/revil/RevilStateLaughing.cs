using game.logger;
using game.sound;
using game.texture;

namespace game.actor.revil
{
    /// <summary>
    /// After a stab, Revil stops and laughs for a while.
    /// </summary>
    public class RevilStateLaughing : RevilState
    {
        public RevilStateLaughing(RevilStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
            texturePack = TexturePackManager.Instance.GetTexturePackForActor("revil_laugh", Parent);
            sound = SoundMusicComponent.Instance.GetSound("revil laugh");
            duration = 1500;
        }
    }
}
