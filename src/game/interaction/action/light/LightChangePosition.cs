/*
 * Turns a position script from XML into a chain of actions that move a light over time.
 * ParsePositions splits the script on underscores. An "x,y" token becomes a step that sets the
 * light's absolute X and Y, a comma token with a sign becomes a step that sets its offset, and a
 * bare number becomes a Wait. Each step is attached to the previous one with AddInteraction, and
 * when Loop is set the last step links back to this action. Resolve runs the step's own delegate,
 * if any, before the base resolution.
 */
using System;
using game.actor;
using game.interaction.action.general;
using game.light;
using game.level;
using game.logger;

using game.xml;

namespace game.interaction.action.light;

public class LightChangePosition : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(LightChangePosition));

    public string Id;

    public string Positions;

    public bool Loop;

    /// <summary>
    /// Set only on the generated steps; the action built from XML keeps it null and only does base
    /// resolution.
    /// </summary>
    public Action<Actor> Action;

    public LightChangePosition() : base(InteractionActionType.LIGHT_CHANGE_POSITION)
    {
    }

    public LightChangePosition(Action<Actor> action) : this()
    {
        Action = action;
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        if (Action != null) Action(activator);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Positions = node.GetAttribute("positions", "");
        Loop = node.GetBoolAttribute("loop");
        ParsePositions();
    }

    public void ParsePositions()
    {
        // An empty Positions string yields one empty token, and int.Parse then throws into the
        // catch below.
        try
        {
            InteractionAction action = this;
            // Example: "10,20_500_+5,-5" yields a step setting position (10,20), then a Wait with
            // value 500, then a step setting offset (5,-5).
            string[] poss = Positions.Split('_');
            foreach (string s in poss)
                if (s.Contains(","))
                {
                    string[] pos = s.Split(',');
                    // A '+' or '-' anywhere in the token picks the offset branch, so "-3,7" is
                    // treated as an offset and not as an absolute position.
                    if (s.Contains("+") || s.Contains("-"))
                    {
                        int offsetx = int.Parse(pos[0]);
                        int offsety = int.Parse(pos[1]);
                        // The delegate reads Id when it runs, so the light is looked up at step
                        // time and not at parse time; offsetx and offsety are fixed per token.
                        LightChangePosition lightChangePosition = new LightChangePosition(delegate
                        {
                            Light light = LightComponent.Instance.GetLight(Id);
                            if (light != null)
                            {
                                light.OffsetX = offsetx;
                                light.OffsetY = offsety;
                                // Only offset changes force the quad position update; the absolute
                                // branch sets X and Y alone.
                                light.ForceQuadPositionUpdate();
                            }
                        });
                        action.AddInteraction(lightChangePosition);
                        action = lightChangePosition;
                    }
                    else
                    {
                        int x = int.Parse(pos[0]);
                        int y = int.Parse(pos[1]);
                        LightChangePosition lightChangePosition = new LightChangePosition(delegate
                        {
                            Light light = LightComponent.Instance.GetLight(Id);
                            if (light != null)
                            {
                                light.X = x;
                                light.Y = y;
                            }
                        });
                        action.AddInteraction(lightChangePosition);
                        action = lightChangePosition;
                    }
                }
                else
                {
                    Wait wait = new Wait();
                    wait.Value = int.Parse(s);
                    action.AddInteraction(wait);
                    action = wait;
                }

            // With Loop set, the last step links back to this action, so the chain forms a cycle
            // back to its start.
            if (Loop && poss.Length != 0) action.AddInteraction(this);
        }
        catch (Exception e)
        {
            // A parse failure is logged, and steps already linked before the bad token stay
            // attached.
            Logger.Error(e, "Error while parsing positions");
        }
    }
}
