/*
 * Builds a flying projectile that a spitting weapon launches toward its bearer's target. The
 * constructor does all the setup. It places the shot a little ahead of the bearer and aims it from
 * the bearer's first zone center at the target's. It then adds a straight-line move vector,
 * attaches a green light and enables itself. On hitting a being it spawns a blood spill before the
 * usual damage handling, and on removal it plays a splat sound.
 */
using System;
using game.actor;
using game.component;
using game.fight.callback;
using game.interactive;
using game.interaction.behaviour;
using game.light;
using game.logger;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;

namespace game.fight.weapon
{
    public class Spit : Projectile
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Spit));

        private Actor _bearer;
        private FightCallback _fightCallback;
        /// <summary>
        /// Twice the walk speed of the LUDICROUS speed type; it is multiplied by 0.001 when handed
        /// to the move vector.
        /// </summary>
        public float speed = SpeedType.LUDICROUS.WalkSpeed * 2;

        public Spit(string id, Spits parentWeapon) : base(id, parentWeapon, null, parentWeapon.Bearer.CurrentOrientation,
            parentWeapon.Bearer.TileX, parentWeapon.Bearer.TileY, parentWeapon.Bearer.Z)
        {
            SpeedType = SpeedType.STOP;
            SetTexturePack(TexturePackManager.Instance.GetTexturePackForActor("spit_projectile", parentWeapon.Bearer));
            Animate = true;
            InteractiveObject.SetSolid(new[]
            {
                InteractiveObject.SolidForHero,
                InteractiveObject.SolidForObject,
                InteractiveObject.SolidHalfHeightUp
            });

            var actor = parentWeapon.Bearer;
            _bearer = actor;
            // The shot starts 10 units ahead of the bearer along its facing, using the
            // orientation's X and Y multipliers.
            SetPosition(actor.X + actor.CurrentOrientation.GetXOrientation() * 10,
                actor.Y + actor.CurrentOrientation.GetYOrientation() * 10);

            float dx;
            float dy;
            // All three checks must pass before the target's first zone is read. If any fails, the
            // shot aims at the hero instead and a warning is logged.
            if (parentWeapon.Bearer.TargetBeing != null && parentWeapon.Bearer.TargetBeing.Zones != null &&
                parentWeapon.Bearer.TargetBeing.Zones[0] != null)
            {
                var z1 = parentWeapon.Bearer.TargetBeing.Zones[0];
                var z2 = parentWeapon.Bearer.Zones[0];
                dx = z1.CenterX - z2.CenterX;
                dy = z1.CenterY - z2.CenterY;
            }
            else
            {
                Logger.Warn("Something is null there, fallback");
                var hero = InteractivesComponent.Instance.GetHero(false);
                var z2 = parentWeapon.Bearer.Zones[0];
                dx = hero.CenterX - z2.CenterX;
                dy = hero.Y - z2.CenterY;
            }

            // Atan2 takes dy before dx, so dx 30 and dy -30 give -π/4 radians. The orientation is
            // computed from the deltas truncated to int.
            SetCurrentOrientation(Orientation.CalculateOrientation((int) dx, (int) dy));
            var angleMoveVector = new AngleMoveVector((float) Math.Atan2(dy, dx), speed * 0.001f, long.MaxValue);
            angleMoveVector.SlowFactor = 0;
            MoveVectors.Add(angleMoveVector);


            // The light is added both to the projectile's own list and to the light component.
            var spitLight = new Light(this);
            Lights.Add(spitLight);
            LightComponent.Instance.AddLight(spitLight);
            var texture = TextureManager.Instance.GetTexture("round_2x2_02");
            spitLight.Color = new Microsoft.Xna.Framework.Color(153, 255, 153);
            spitLight.HorizontalAlignCenter = true;
            spitLight.VerticalAlignMiddle = true;
            spitLight.Id = "light_" + Id;
            // The light takes the size of the round texture it draws with.
            spitLight.Width = texture.Width;
            spitLight.Height = texture.Height;
            spitLight.On = true;
            spitLight.Texture = texture;

            Enabled = true;

            // The callback is built from the parent weapon, so a hit uses that weapon's hit stall
            // time.
            _fightCallback = new DefaultFightCallback(ParentWeapon);
        }

        public override bool OnDamage(Being damaged, OrientationType hitOrientation, FightCallback fightCallback)
        {
            // The blood spill is created before the damage is applied.
            new BloodSpill(damaged, hitOrientation);

            return base.OnDamage(damaged, hitOrientation, fightCallback);
        }

        public override bool Flying => true;

        protected override Actor Bearer => _bearer;

        protected override FightCallback FightCallback => _fightCallback;

        public override void Remove(Actor remover)
        {
            // The splat sound plays at the projectile before the base removal runs.
            var spit = SoundMusicComponent.Instance.GetSound("Spit foe splat");
            SoundMusicComponent.Instance.Play(spit, this);
            base.Remove(remover);
        }
    }
}
