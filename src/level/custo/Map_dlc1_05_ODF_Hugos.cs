/*
 * Tracks whether the "hugotoad" character has spotted someone and exposes that to scripts. Update
 * latches a shared _detected flag once the toad's watch reports a spotted being inside its detect
 * zone. The ON_DETECT event test reads that flag, and the RESET_DETECT action clears it so
 * detection can fire again. InitCustomMap must run first to look up the toad; until then the
 * detection check is skipped.
 */
using game.actor;
using game.component;
using game.interaction;
using game.interaction.action.advanced;
using game.interaction.behaviour;
using game.interaction.evnt;
using game.interactive;
using game.logger;

namespace game.level.custo;

public class Map_dlc1_05_ODF_Hugos : CustomMap
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_dlc1_05_ODF_Hugos));

    public Map_dlc1_05_ODF_Hugos()
    {
        // Clears the latch and then resolves the action's children with the same actor, so a
        // script can re-arm detection and continue in one step.
        CustomActions["RESET_DETECT"] = new JavaActionExec<JavaAction, actor.Actor>((action, actor) =>
        {
            _detected = false;
            action.ResolveChildActions(actor, null);
        });
        CustomEvents["ON_DETECT"] = new InnerJavaEventTest(this);
    }

    public override void InitCustomMap()
    {
        _toad = (InteractiveCharacter) InteractivesComponent.Instance.GetInteractiveObject("hugotoad");
        _detected = false;
        base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
        if (_toad != null && _toad.Enabled)
        {
            if (!_detected)
            {
                // Checked only while not yet detected. Once set, the flag stays true even if the
                // watch loses sight, until RESET_DETECT or InitCustomMap clears it.
                Watch watch = ((Being) _toad.Actor).BehaviourStateMachine.Watch;
                if (watch != null &&
                    watch.SpottedBeing != null &&
                    watch.IsInDetectZone)
                {
                    _detected = true;
                }
            }
        }

        base.Update(elapsedMilliseconds);
    }

    private bool _detected;
    private InteractiveCharacter? _toad;

    private class InnerJavaEventTest : JavaEventTest
    {
        private readonly Map_dlc1_05_ODF_Hugos _map;

        public InnerJavaEventTest(Map_dlc1_05_ODF_Hugos map)
        {
            _map = map;
        }

        /// <summary>
        /// Always succeeds and sets the test to non-repeating with a timer value of 10.
        /// </summary>
        public override bool Init(InteractionContainer parentJavaEvent)
        {
            ParentJavaEvent = parentJavaEvent;
            Repeat = false;
            Timer = 10;
            return true;
        }

        /// <summary>
        /// Reads the flag latched by Update on the owning map instance.
        /// </summary>
        public override bool Test()
        {
            return _map._detected;
        }
    }
}
