/*
 * Swaps one of the targeted being's texture packs. The pack named in the XML is looked up for that
 * being, then stored as its still pack when State is "stand" or as its walking pack when State is
 * "walk".
 */
using System.Collections.Generic;
using game.actor;
using game.interactive;
using game.texture;
using game.xml;

namespace game.interaction.action.being;

public class BeingPackStateSet : InteractionAction
{
    public static string Stand = "stand";
    public static string Walk = "walk";
    /// <summary>
    /// These are the state names this action understands; any other State value, including null,
    /// changes nothing.
    /// </summary>
    public static List<string> StateList = new List<string> { Stand, Walk };

    public string Id;
    public string Pack;
    public string State;

    /// <summary>
    /// Holds the object found by the last Resolve; every resolve with a non-null Id overwrites it.
    /// </summary>
    InteractiveObject _interactiveObject;

    public BeingPackStateSet() : base(InteractionActionType.BEING_PACK_STATE_SET) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        if (Id != null)
        {
            _interactiveObject = GetInteractiveObjectForId(Id, activator, activated);

            if (_interactiveObject != null)
            {
                if (_interactiveObject.Actor is Being being)
                {
                    TexturePack pack = TexturePackManager.Instance.GetTexturePackForActor(Pack, being);
                    // A pack that the manager cannot find for this being leaves both packs
                    // untouched, and the child actions still run.
                    if (pack != null)
                    {
                        if (Stand == State)
                        {
                            being.StillTexturePack = pack;
                        }
                        else if (Walk == State)
                        {
                            being.WalkingTexturePack = pack;
                        }
                    }
                }
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Pack = node.GetAttribute("pack");
        State = node.GetAttribute("state");
    }
}
