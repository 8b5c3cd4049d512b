/*
 * Runs updatable callbacks each frame from two lists, one important and one normal. Update always
 * runs the important list and skips the normal one while OnlyImportant is set. A callback is
 * dropped once Done. Reset removes callbacks marked Local from both lists and keeps the rest,
 * while Initialize clears only the normal list.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.timer;

public class TimerComponent : MonogameComponent
{
    public static TimerComponent Instance => Lazy.Value;
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TimerComponent));
    private readonly List<UpdatableCallback> _normalCallbacks;
    private readonly List<UpdatableCallback> _importantCallbacks;
    private UpdatableCallback _tmpCallback;

    /// <summary>
    /// While true, normal callbacks are frozen: they are neither updated nor removed, even if
    /// already Done.
    /// </summary>
    private bool _onlyImportant;

    private static readonly Lazy<TimerComponent> Lazy = new(()=> new TimerComponent());

    private TimerComponent()
    {
        _normalCallbacks = new List<UpdatableCallback>();
        _importantCallbacks = new List<UpdatableCallback>();
    }

    public override void Initialize()
    {
        _normalCallbacks.Clear();
        base.Initialize();
    }
    
    public override void Reset()
    {
        Logger.Debug("Resetting : removing local callbacks");
        var removed = 0;
        // After RemoveAt, the index steps back so the element that moved into slot i is checked
        // too. Null entries are removed as well.
        for(var i = 0; i < _normalCallbacks.Count; i++)
        {
            var updatableCallback = _normalCallbacks[i];
            if (updatableCallback == null || updatableCallback.Local)
            {
                _normalCallbacks.RemoveAt(i);
                i--;
                removed++;
            }
        }
        Logger.Debug("- removed {0} normal callbacks, remaining {1}",removed, _normalCallbacks.Count);
        
        removed = 0;
        for(var i = 0; i < _importantCallbacks.Count; i++)
        {
            var updatableCallback = _importantCallbacks[i];
            if (updatableCallback == null || updatableCallback.Local)
            {
                _importantCallbacks.RemoveAt(i);
                i--;
                removed++;
            }
        }
        Logger.Debug("- removed {0} important callbacks, remaining {1}", removed, _importantCallbacks.Count);
    }

    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
        
        HandleCallbacks(_importantCallbacks, GameTimer.ElapsedMilliseconds);

        if (!_onlyImportant)
        {
            HandleCallbacks(_normalCallbacks, GameTimer.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// A callback that is already Done is removed without an update, and one that becomes Done
    /// during its update is removed right after it. Null entries are skipped and stay in the list.
    /// </summary>
    private void HandleCallbacks(List<UpdatableCallback> callbacks, int elapsedMilliseconds)
    {
        for (var i = 0; i < callbacks.Count; i++)
        {
            // Scratch field holding the callback currently being handled.
            _tmpCallback = callbacks[i];
            if (_tmpCallback != null)
            {
                if (_tmpCallback.Done)
                {
                    callbacks.RemoveAt(i);
                    i--;
                    continue;
                }
                
                _tmpCallback.Update(elapsedMilliseconds);
                    
                if (_tmpCallback.Done)
                {
                    callbacks.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Adding the same callback twice makes it update twice per frame, and RemoveCallback removes
    /// one entry at a time.
    /// </summary>
    public void AddUpdatableCallback(UpdatableCallback updatableCallback, bool important = false)
    {
        if (important)
        {
            _importantCallbacks.Add(updatableCallback);
        }
        else
        {
            _normalCallbacks.Add(updatableCallback);
        }
    }

    /// <summary>
    /// Passes a loop count of 1 with local true and important false, so Reset drops the callback if
    /// it is still pending.
    /// </summary>
    public TimedCallback AddTimedCallback(int timer, Action r)
    {
        return AddTimedCallback(timer, 1, true, false, r);
    }
    
    public TimedCallback AddTimedCallback(int timer, int loopCount, bool local, bool important, Action r)
    {
        TimedCallback timedCallback = new TimedCallbackImpl(timer, loopCount, local, r);
        AddUpdatableCallback(timedCallback, important);
        return timedCallback;
    }

    public LastingCallback AddLastingCallback(int timer, bool local, bool important, Action r)
    {
        LastingCallback lastingCallback = new LastingCallbackImpl(timer, local, r);
        AddUpdatableCallback(lastingCallback, important);
        return lastingCallback;
    }

    public bool RemoveCallback(UpdatableCallback callback)
    {
        // Searches the normal list first and the important list only if the callback wasn't found
        // there. Returns false when neither list held it.
        return _normalCallbacks.Remove(callback) || _importantCallbacks.Remove(callback);
    }

    public void RemoveCallbacks(List<UpdatableCallback> callbacks)
    {
        foreach (var callback in callbacks)
        {
            RemoveCallback(callback);
        }
    }

    public bool OnlyImportant
    {
        get => _onlyImportant;
        set => _onlyImportant = value;
    }
}
