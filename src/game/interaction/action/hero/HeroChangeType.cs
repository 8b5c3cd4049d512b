/*
 * Sets the hero's texture pack type to an id from XML and resolves the base action immediately.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.hero;

public class HeroChangeType : InteractionAction
{
    public string Id;

    public HeroChangeType() : base(InteractionActionType.HERO_CHANGE_TYPE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        InteractivesComponent.Instance.GetHero(true).TexturePackType = Id;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        // Hero.HeroTexturePackTypes[0] is passed as the fallback, so a node without an id uses the
        // first pack type.
        Id = node.GetAttribute(Interaction.ID, Hero.HeroTexturePackTypes[0]);
    }
}
