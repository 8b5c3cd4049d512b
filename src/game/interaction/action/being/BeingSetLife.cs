/*
 * Sets the targeted being's health to an absolute value. When the new value is lower and Animate
 * is on, the drop goes through ChangeLife with blood and a hit change, as in BeingDamage;
 * otherwise Health is assigned directly.
 */
using game.actor;
using game.fsm.move.being;
using game.interactive;
using game.xml;

namespace game.interaction.action.being;

public class BeingSetLife : InteractionAction
{
    public string Id;
    public int Life;
    public bool Animate;
    public int DefaultStallTime = 500;

    public BeingSetLife() : base(InteractionActionType.BEING_SET_LIFE) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                // For example, Health 10 and Life 4 give a change of -6. With Animate on, this
                // calls ChangeLife(activator, -6), while Life 12 or Animate off just writes
                // Health.
                var change = Life - being.Health;

                if (change < 0 && Animate)
                {
                    being.ChangeLife(activator, change);
                    new BloodSpill(being, being.CurrentOrientation.GetOpposedOrientation());
                    being.ActorStateMachine.TriggerChange(new HitChange(being, DefaultStallTime));
                }
                else
                {
                    being.Health = Life;
                }
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Life = node.GetIntAttribute("value");
        Animate = node.GetBoolAttribute("animate");
    }
}
