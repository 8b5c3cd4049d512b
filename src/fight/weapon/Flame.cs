/*
 * Creates a damaging patch of fire as a non-solid, looping animated actor at a given pixel
 * position in the parent's people grid. Each Update counts down a per-flame timer. When the timer
 * is zero, the hero overlaps the flame and the hero is not already marked attacked, the hero gets
 * a HitChange, a life change of -9 and an IsAttacked flag that a timer clears after STALL_TIME.
 * The flame's timer then restarts at HIT_TIMER, so one flame hits at most once per 1500.
 */
using game.actor;
using game.component;
using game.fight.callback;
using game.fsm.move.being;
using game.interactive;
using game.texture;
using game.timer;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.fight.weapon
{
    public class Flame : Actor
    {
        private bool damage;

        public readonly Color LightColor = new(153, 255, 153);
        public          int   timer;
        public          int   HIT_TIMER   = 1500,
                              STALL_TIME = 200;


        public Flame(Diablo parent, int posX, int posY) : base($"diablo-flame-{GameTimer.TotalMilliseconds}", parent.TileX,
                                                               parent.TileY, parent.ZOrder)
        {
            // A random frame time keeps neighbouring flames from animating in step.
            TimeBetweenFrame = RandomUtil.Random(55, 75);

            InteractiveObject = new InteractiveObject(this);
            InteractiveObject.SetSolid(false);
            TileLayerComponent.Instance.AddSprite(parent.ParentLayer.PeopleGrid, this);
            TileLayerComponent.Instance.InitTile(ParentGrid, this);
            InteractivesComponent.Instance.AddInteractive(InteractiveObject);
            InteractivesComponent.Instance.InitInteractive(InteractiveObject);
            // The tile comes from the parent first, then SetPosition moves the flame to the
            // requested pixel position.
            InitTilePosition(TileX, TileY);
            SetPosition(posX, posY);

            // * rendering
            SetTexturePack(TexturePackManager.Instance.GetTexturePackForActor("diablo_flame", this));
            UseTexture();

            // * manager
            Enabled   = true;
            Animate   = true;
            Loop      = true;
            damage = true;
        }


        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            if (Enabled)
            {
                // * only update if not currently in timer stagger

                if (timer > 0)
                {
                    timer -= elapsedMilliseconds;

                    // Clamping matters because the hit test below checks timer == 0 exactly: 30
                    // left minus 50 elapsed gives -20, clamped to 0, so the flame can hit in this
                    // same update.
                    if (timer < 0)
                    {
                        timer = 0;
                    }
                }

                // * check if colliding with Hero
                if (timer == 0)
                {
                    Hero hero = InteractivesComponent.Instance.GetHero();

                    if (damage && !hero.IsAttacked)
                    {
                        bool heroCollideFlame = Zones.IsZonesColliding(Zones, 0, 0, hero.Zones, 0, 0);

                        if (damage && heroCollideFlame)
                        {
                            hero.ActorStateMachine.TriggerChange(new HitChange(hero, STALL_TIME));

                            // Set together with the stall so every flame skips the hero while it
                            // is stunned, and overlapping flames cannot stack hits in that window.
                            hero.IsAttacked = true;
                            TimerComponent.Instance.AddTimedCallback(STALL_TIME, () => hero.IsAttacked = false);
                            hero.ChangeLife(this, -9);

                            timer = HIT_TIMER;
                        }
                    }
                }
            }
        }
    }
}
