using game.fight.weapon;
using game.sound;
using game.texture;

namespace game.actor.revil
{
    /// <summary>
    /// Revil stabs the hero (<see cref="Stab"/>), laughs after each stab, and can be kept busy with a candy.
    /// </summary>
    public class Revil : Foe
    {
        private readonly SoundFx _soundAttack;
        private RevilStateMachine _revilStateMachine;

        public Revil(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            Weapon = new Stab(this);
            _soundAttack = SoundMusicComponent.Instance.GetSound("revil attack");
        }

        public override void InitStateMachine()
        {
            base.InitStateMachine();
            _revilStateMachine = new RevilStateMachine(this);
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            if (Enabled)
            {
                _revilStateMachine.Update(elapsedMilliseconds);
            }
        }

        public RevilStateMachine RevilStateMachine => _revilStateMachine;

        public SoundFx SoundAttack => _soundAttack;

        public override TexturePack HitTexturePack => StillTexturePack;

        public override TexturePack DeadTexturePack => StillTexturePack;
    }
}
