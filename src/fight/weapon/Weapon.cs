/*
 * Defines the weapon contract used in fights: damage, ammunition and timing values, hit-frame and
 * reach tests, use hooks and damage entry points. The generic Weapon<T> binds a typed bearer and
 * loads the attack textures for it. It also routes every damage overload to the damaged being's
 * ChangeLife. The non-generic base keeps the bearer as a plain Being, so any weapon can be handled
 * alike.
 */
using game.actor;
using game.fight.callback;
using game.sprite;
using game.texture;

namespace game.fight.weapon
{
    public abstract class Weapon
    {
        /// <summary>
        /// Weapon&lt;T&gt; sets this to the same object as its typed bearer field.
        /// </summary>
        protected Being sw;
        protected int damage;
        protected int ammunitions;
        protected int cooldownTime;
        protected int stallTime;
        protected int hitStallTime;
        protected TexturePack attackTexturePack;
        public abstract void SetCurrentOrientation(OrientationType orientation);
        public abstract string BaseTextureName { get; }

        public int Damage
        {
            get => damage;
            set => damage = value;
        }

        public int Ammunitions
        {
            get => ammunitions;
            set => ammunitions = value;
        }

        public int CooldownTime
        {
            get => cooldownTime;
            set => cooldownTime = value;
        }

        public int StallTime
        {
            get => stallTime;
            set => stallTime = value;
        }

        public int HitStallTime
        {
            get => hitStallTime;
            set => hitStallTime = value;
        }


        public TexturePack AttackTexturePack => attackTexturePack;

        public abstract bool IsHitFrame(int frame);
        public abstract bool IsBeingInReach(Being being);
        public abstract void DrawDebug();
        public Being Bearer => sw;

        public abstract bool OnDamage(Being damaged, OrientationType hitOrientation);
        public abstract bool OnDamage(Being damaged, OrientationType hitOrientation, int damages);
        public abstract bool OnDamage(Being damaged, OrientationType hitOrientation, int damages, FightCallback callback);
        public virtual void OnStartUse() { }

        public virtual void OnHitFrame() { }

        public virtual void OnEndUse() { }

        public virtual void OnBreakUse() { }

        /// <summary>
        /// By default, using the weapon runs OnStartUse and returns true.
        /// </summary>
        public virtual bool OnUse()
        {
            OnStartUse();
            return true;
        }

        public virtual void Update(int elapsedMilliseconds) { }
    }

    public abstract class Weapon<T> : Weapon where T : Being
    {
        protected T bearer;

        public Weapon(T bearer)
        {
            this.bearer = bearer;
            sw = bearer;
            // BaseTextureName is a virtual call made before the subclass constructor body runs, so
            // overrides must not rely on fields that constructor sets.
            attackTexturePack = TexturePackManager.Instance.GetTexturePackForActor(BaseTextureName, bearer);
        }

        public override bool OnDamage(Being damaged, OrientationType hitOrientation)
        {
            // The two-argument form uses the stored damage and the three-argument form passes no
            // callback; both end in the four-argument form.
            return OnDamage(damaged, hitOrientation, damage);
        }

        public override bool OnDamage(Being damaged, OrientationType hitOrientation, int damages)
        {
            return OnDamage(damaged, hitOrientation, damages, null);
        }

        public override bool OnDamage(Being damaged, OrientationType hitOrientation, int damages, FightCallback callback)
        {
            // The amount goes to ChangeLife as stored, and the weapons here keep damage negative.
            // This overload always returns true.
            damaged.ChangeLife(bearer, damages, callback);
            return true;
        }

        /// <summary>
        /// Hides the base Bearer with the typed one; both return the same object.
        /// </summary>
        public new T Bearer => bearer;
    }
}
