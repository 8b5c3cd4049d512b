/*
 * Blocks or allows item equipping on the hero according to the XML value, then resolves the base
 * action at once.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.hero;

public class HeroPreventEquip : InteractionAction
{
    public bool Prevent;

    public HeroPreventEquip() : base(InteractionActionType.HERO_PREVENT_EQUIP)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The flag is written directly and stays until another action sets it again.
        InteractivesComponent.Instance.GetHero(true).ItemEquipBlocked = Prevent;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Prevent = node.GetBoolAttribute("value");
    }
}
