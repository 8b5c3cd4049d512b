/*
 * Base callback for change transitions that only logs success, failure and interruption against
 * its owning change. Subclasses call the base and then add behaviour.
 */
using game.callback;
using game.logger;

namespace game.fsm.core;

public abstract class ChangeCallback : SimpleSuccessCallback
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(ChangeCallback));

    protected internal Change ParentChange;

    public override void OnSuccess()
    {
        Logger.Debug("Success callback for Change {0}", ParentChange);
    }
    
    public override void OnFailure()
    {
        Logger.Debug("Failure callback for Change {0}", ParentChange);
    }

    public virtual void OnInterrupt()
    {
        Logger.Debug("Interrupt callback for Change {0}", ParentChange);
    }
}
