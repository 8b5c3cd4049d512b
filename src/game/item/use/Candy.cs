/*
 * Usable item that looks for a Revil among the interactive objects and triggers the EAT transition
 * on the first one found, reporting that result. With no Revil it falls back to UseItem, which
 * returns false.
 */
using System.Linq;
using game.actor;
using game.actor.revil;
using game.component;
using game.interactive;

namespace game.item.use
{
    public class Candy : UseItem
    {
        public Candy() : base(10, 0)
        {
        }

        public override bool ExecuteUseItemAction()
        {
            Revil revil = InteractivesComponent.Instance.InteractiveObjects
                .Select(o => o.Actor).OfType<Revil>().FirstOrDefault();
            if (revil != null)
            {
                return revil.RevilStateMachine.TriggerTransition(RevilTransitions.EAT);
            }

            return base.ExecuteUseItemAction();
        }
    }   
}
