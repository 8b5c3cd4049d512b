/*
 * Gives the Diablo actor a fire attack that deals no direct damage. IsBeingDamaged returns false,
 * so Melee's hit frame damages nobody. Instead, OnHitFrame spawns four Flame actors around the
 * target's center, and the flames damage the hero themselves.
 */
using System.Collections.Generic;
using game.actor;
using game.component;
using game.fight.callback;
using game.interactive;
using game.sound;
using game.util;

namespace game.fight.weapon
{
    public class Flamer : Melee<Diablo>
    {
        private readonly DefaultFightCallback _fightCallback;
        private readonly List<InteractiveObject> _tmpInteractiveObjects;

        public Flamer(Diablo bearer) : base(bearer)
        {
            CooldownTime = 1500;
            _fightCallback      = new DefaultFightCallback(this);
            _tmpInteractiveObjects = new List<InteractiveObject>();
        }

        public override void OnStartUse()
        {
            base.OnStartUse();
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("Click fingers"));

            // Base OnStartUse has just marked the target as attacked. Clearing the flag here lets
            // the spawned flames, which skip an attacked hero, hit it.
            if (attackedBeing != null)
            {
                attackedBeing.IsAttacked = false;
            }
        }

        public override bool IsHitFrame(int frame)
        {
            return frame == 2;
        }

        public override void OnHitFrame()
        {
            int   flamewidth = 64;
            Being target     = attackedBeing;

            int posX = target.Zones[0].CenterX;
            int posY = target.Zones[0].CenterY;

            // For each of four flames, up to 100 random positions are tried, and a position is
            // accepted when nothing but the hero intersects the flame. The window grows by 2 per
            // try: index is 1 on the first pass, so random is 66 and the offset spans about ±33,
            // widening to 264 by the 100th try. If no try succeeds, the flame stays at the last
            // position tried.
            for (var fl = 0; fl < 4; fl++)
            {
                var flame = new Flame(bearer, posX, posY);

                int index = 0;
                while (index++ < 100)
                {
                    int random = flamewidth + index * 2;
                    int x      = posX + RandomUtil.Random(random) - random / 2;
                    int y      = posY + RandomUtil.Random(random) - random / 2;

                    flame.SetPosition(x, y);
                    InteractivesComponent.Instance.GetInteractiveObjectsIntersectingActor(flame, 0, 0, false, tmpInteractiveObjects);

                    bool goodSpawn = true;
                    for (int i = 0; i < tmpInteractiveObjects.Count; i++)
                    {
                        if (tmpInteractiveObjects[i].Actor is Hero) continue; 
                        goodSpawn = false;
                        break;
                    }

                    if (goodSpawn == false)
                    {
                        continue;
                    }

                    break;
                }
            }

            base.OnHitFrame();
        }

        public override bool IsBeingDamaged(Being being)
        {
            return false;
        }
        
        public override FightCallback FightCallback => _fightCallback;


        public override string BaseTextureName => "diablo_attack";
    }
}
