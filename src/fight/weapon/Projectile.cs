/*
 * Base for flying weapon actors. The constructor loads the given texture and registers the
 * projectile as a non-solid interactive in the bearer's grid. TestMove turns a refused move into a
 * removal flag and records the blocking actor. Update, after base.Update, damages that actor if it
 * is a Being and then removes the projectile. Damage goes through the parent weapon's OnDamage
 * with the projectile's own Damage value.
 */
using game.actor;
using game.component;
using game.fight.callback;
using game.interactive;
using game.sprite;
using game.texture;
using game.logger;


namespace game.fight.weapon
{
    public abstract class Projectile : Actor
    {
        protected readonly Weapon ParentWeapon;
        protected          bool      ShouldBeRemoved;
        protected          Actor     CollidingActor;

        protected abstract Actor         Bearer        { get; }
        protected abstract FightCallback FightCallback { get; }

        private static readonly Logger Logger = LogManager.GetLogger(typeof(Projectile));

        /// <summary>
        /// The default life change of -10 handed to the parent weapon; subclasses may set another
        /// value.
        /// </summary>
        protected int Damage = -10;


        protected Projectile(string id, Weapon parentWeapon, string texture, OrientationType orientationType, int tileX, int tileY, float z) :
                base(id, tileX, tileY, z)
        {
            this.ParentWeapon = parentWeapon;

            SetTexturePack(new TexturePack(texture));
            UseTexture();

            InteractiveObject = new InteractiveObject(this);
            InteractiveObject.SetSolid(false);
            TileLayerComponent.Instance.AddSprite(ParentWeapon.Bearer.ParentGrid, this);
            TileLayerComponent.Instance.InitTile(ParentGrid, this);
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
            InteractivesComponent.Instance.AddInteractive(InteractiveObject);
            InteractivesComponent.Instance.InitInteractive(InteractiveObject);
            InitTilePosition(tileX, tileY);

            Logger.Debug("Creating projectile {0} moving at {1} in direction {2}", Id, SpeedType, orientationType);
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Reset on each update so a removal follows only from a move refused during this
            // update.
            ShouldBeRemoved = false;

            base.Update(elapsedMilliseconds);

            if (CollidingActor is Being being)
            {
                OnDamage(being, CurrentOrientation, FightCallback);
            }

            if (ShouldBeRemoved)
            {
                Remove(Bearer);
            }
        }

        protected override bool TestMove(float[] move)
        {
            bool moveResult = TestMoveHere(move);

            if (!moveResult)
            {
                ShouldBeRemoved = true;
                // With no blocking interactive object, the projectile is still removed but nothing
                // is damaged.
                if (BlockingInteractiveObject != null)
                {
                    CollidingActor = BlockingInteractiveObject.Actor;
                }
            }

            return moveResult;
        }

        public virtual bool OnDamage(Being damaged, OrientationType hitOrientation, FightCallback fightCallback)
        {
            return ParentWeapon.OnDamage(damaged, hitOrientation, Damage, fightCallback);
        }
    }
}
