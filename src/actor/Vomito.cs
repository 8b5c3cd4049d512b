/*
 * A foe armed with Vomit that neither watches nor chases. While enabled, each update disables its
 * watch and clears the behaviour target before the base update runs. It then swaps between still
 * and walking textures based on push events, and attacks the hero when in reach and allowed. The
 * push start and push end handlers only set flags, and Update consumes those flags once per frame.
 */
using game.component;
using game.fight.weapon;
using game.interaction.action.advanced;
using game.interaction.evnt.tile;
using game.texture;

namespace game.actor
{
    public  class Vomito : Foe
    {
        protected readonly Vomit Vomit;

        protected bool PushedStart;
        protected bool PushedEnd;
        
        public Vomito(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            Vomit = new Vomit(this);
            Weapon = Vomit;
        }

        public override bool AfterInit()
        {
            // The push handlers run outside Update. They only record flags, which the next Update
            // reads and resets.
            InteractiveObject.AddInteractionToEvent(TileEventType.ON_PUSH_START, new LambdaAction(activator =>
            {
                PushedStart = true;
            }));
            InteractiveObject.AddInteractionToEvent(TileEventType.ON_PUSH_END, new LambdaAction(activator =>
            {
                PushedEnd = true;
            }));
            
            return base.AfterInit();
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (Enabled)
            {
                //No watch on this foe
                if (BehaviourStateMachine.Watch != null)
                {
                    BehaviourStateMachine.Watch.Enabled = false;
                }

                // This is cleared before base.Update, so the base update never runs with a
                // behaviour target set by an earlier frame.
                BehaviourStateMachine.TargetBeing = null;
            }
            base.Update(elapsedMilliseconds);

            if (Enabled)
            {
                // Each flag switches only from the matching current pack. A push start while
                // already walking, or a push end while still, changes nothing, and both flags are
                // reset either way.
                if (PushedStart && TexturePack == StillTexturePack)
                {
                    SetTexturePack(WalkingTexturePack);
                }

                PushedStart = false;
                
                if (PushedEnd && TexturePack == WalkingTexturePack)
                {
                    SetTexturePack(StillTexturePack);
                }
                
                PushedEnd = false;

                Hero hero = InteractivesComponent.Instance.GetHero(true);
                
                // The attack needs both reach and CanAttack. TargetBeing is set only when the
                // attack happens and is left set afterwards.
                if (IsBeingInReach(hero) && BehaviourStateMachine.CanAttack)
                {
                    TargetBeing = hero;
                    
                    Attack(TargetBeing);
                }
            }
        }

        public override game.texture.TexturePack HitTexturePack => StillTexturePack;
        public override game.texture.TexturePack DeadTexturePack => StillTexturePack;
    }
}
