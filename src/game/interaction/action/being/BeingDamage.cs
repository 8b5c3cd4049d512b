/*
 * Subtracts Damage from the targeted being's life, naming the activator as the source. Unless
 * DontSpill is set, it also spawns blood toward the opposite of the being's facing and triggers a
 * hit change that stalls for DefaultStallTime.
 */
using game.actor;
using game.fsm.move.being;
using game.interactive;
using game.xml;

namespace game.interaction.action.being;

public class BeingDamage : InteractionAction
{
    public string Id;
    public int Damage;
    public bool DontSpill;
    /// <summary>
    /// This is the stall length passed to HitChange; it is a plain field and is not read from XML.
    /// </summary>
    public int DefaultStallTime = 500;

    public BeingDamage() : base(InteractionActionType.BEING_DAMAGE) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                // For example, value="3" calls ChangeLife with -3.
                being.ChangeLife(activator, -Damage);
                if (!DontSpill)
                {
                    new BloodSpill(being, being.CurrentOrientation.GetOpposedOrientation());
                    being.ActorStateMachine.TriggerChange(new HitChange(being, DefaultStallTime));
                }
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Damage = node.GetIntAttribute("value");
        DontSpill = node.GetBoolAttribute("spill");
    }
}
