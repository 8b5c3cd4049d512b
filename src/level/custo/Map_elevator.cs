/*
 * Runs an elevator control panel on a map. When the map starts, every interactive whose id begins
 * with "button_" is swapped for an ElevatorButton, the panel's background layer is hidden, and the
 * current floor comes from the persisted FLOOR variable. Scripts open and close the panel through
 * the DISPLAY_PANEL and HIDE_PANEL actions; each starts a screen fade whose finish callback swaps
 * camera, hero visibility and input listeners. While the panel is open, walk actions move a
 * selection over a fixed two-column button list; Enter and gamepad activate or select queue a
 * press that Update applies at most once per second, while the activate action presses at once.
 * Activated buttons are recorded, and after three bells the next four are matched against a
 * persisted code or a fixed sequence to start scripted macros, while the map's item-eating event
 * is wrapped so scripts can forbid eating here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.action;
using game.actor;
using game.camera;
using game.component;
using game.interaction;
using game.interaction.action;
using game.interaction.action.advanced;
using game.interaction.evnt.map;
using game.interaction.evnt.tile;
using game.interactive;
using game.input;
using game.logger;
using game.persistence;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.tile;
using game.ui;
using game.util;
using Microsoft.Xna.Framework.Input;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace game.level.custo;

/// <summary>
/// Acts both as the custom map and as the receiver of game actions and raw keyboard and gamepad
/// events; it is registered for input only between the show and hide fades, and all input handling
/// is further gated by Inputable.
/// </summary>
public class Map_elevator : CustomMap, IActionListener, IAllInputListener
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_elevator));

    /// <summary>
    /// Actor of the interactive named "background"; its parent layer's tile grids make up the panel
    /// visuals, hidden at start and toggled by the fade listeners, and the camera tracks this actor
    /// while the panel is open.
    /// </summary>
    private Actor? _backgroundActor;

    /// <summary>
    /// Filled by the id switch in PrepareButtons; the close-button logic and the navigation list
    /// built there read these fields.
    /// </summary>
    private ElevatorButton _buttonBell;
    private ElevatorButton _buttonClose;
    private ElevatorButton _button0;
    private ElevatorButton _button1;
    private ElevatorButton _button2;
    private ElevatorButton _button3;
    private ElevatorButton _button4;
    private ElevatorButton _button5;
    private ElevatorButton _button6;
    private ElevatorButton _button7;
    private ElevatorButton _button8;
    private ElevatorButton _button9;
    private ElevatorButton _button10;
    /// <summary>
    /// Button the selection points at, or null when _selectedIndex is -1; it stays in step with
    /// _selectedIndex only through SetSelectedButtonIndex.
    /// </summary>
    private ElevatorButton? _selectedButton;
    /// <summary>
    /// Navigation order with 14 entries read as rows of two: indices 0-1 (close twice), 2-3
    /// (button_0, bell), 4-5 (button_1, button_2) and so on up to 12-13 (button_9, button_10).
    /// </summary>
    private List<ElevatorButton> _buttonList;
    /// <summary>
    /// Every created button keyed by its interactive id, such as "button_3"; used to find the floor
    /// button and the demo blocks.
    /// </summary>
    private Dictionary<string, ElevatorButton> _buttonMap;
    private bool _panelDisplayed;
    /// <summary>
    /// Ids expected for the code in the corvo_code variable; rebuilt only when ShowPanel finds that
    /// variable, otherwise the earlier list or null remains.
    /// </summary>
    private List<string>? _newCorvoList;
    /// <summary>
    /// True after three bells in a row; while set, the next four activations are collected and
    /// checked against the secret sequences.
    /// </summary>
    private bool _lockSequence;
    /// <summary>
    /// Position in _buttonList, or -1 for no selection.
    /// </summary>
    private int _selectedIndex = -1;
    /// <summary>
    /// Time of the last accepted input, shared by ReceiveAction, KeyPressed and ButtonPressed, so a
    /// single 150 ms gap applies across every input source.
    /// </summary>
    private ulong _lastActionTime;
    private bool _inputable;
    /// <summary>
    /// Ids of activated buttons in press order since the last clear; ShowPanel and every
    /// LockSequence call empty it.
    /// </summary>
    private List<string> _buttonStack = new();
    /// <summary>
    /// Set by Enter or gamepad select and consumed on the next Update, which does the actual press.
    /// </summary>
    private bool _requestedButtonPress;

    /// <summary>
    /// Minimum milliseconds between two accepted inputs.
    /// </summary>
    private readonly ulong _timeInput = 150;
    /// <summary>
    /// Minimum milliseconds between two queued presses applied in Update.
    /// </summary>
    private readonly ulong _time_button = 1000;
    /// <summary>
    /// GameTimer time of the last queued press that Update accepted.
    /// </summary>
    private ulong requestedButtonPressLastTime;
    /// <summary>
    /// Flipped by the SET_EATING_* actions and read by EatForbiddenAction; false until a script
    /// forbids eating.
    /// </summary>
    private bool _eatForbidden;

    /// <summary>
    /// Registers four named actions that map scripts can call; the panel ones only start fades, the
    /// eating ones only flip the flag read by EatForbiddenAction.
    /// </summary>
    public Map_elevator()
    {
        CustomActions["DISPLAY_PANEL"] = new JavaActionExec<JavaAction, actor.Actor>((action, actor) =>
        {
            ShowPanel();
        });

        CustomActions["HIDE_PANEL"] = new JavaActionExec<JavaAction, actor.Actor>((action, actor) =>
        {
            HidePanel();
        });

        CustomActions["SET_EATING_ALLOWED"] = new JavaActionExec<JavaAction, actor.Actor>((action, actor) =>
        {
            _eatForbidden = false;
        });

        CustomActions["SET_EATING_FORBIDDEN"] = new JavaActionExec<JavaAction, actor.Actor>((action, actor) =>
        {
            _eatForbidden = true;
        });
    }

    /// <summary>
    /// Panel setup is queued on ON_BEFORE_START rather than done here, while the eat-event wrapper
    /// is installed immediately, before base.InitCustomMap.
    /// </summary>
    public override void InitCustomMap()
    {
        // Mechanism
        var mechanism = new LambdaAction(activator => { PrepareMap(); });
        Map.AddInteractionToEvent(MapEventType.ON_BEFORE_START, mechanism);

        // Add eat forbidden logic
        AddEatForbiddenLogicToMap();

        base.InitCustomMap();
    }

    /// <summary>
    /// Order matters: PrepareNumbers reads _buttonMap and _buttonList built by PrepareButtons. The
    /// final call drops the floor selection PrepareNumbers made, so no button is highlighted until
    /// ShowPanel runs PrepareNumbers again.
    /// </summary>
    private void PrepareMap()
    {
        Logger.Debug("Preparing map");
        PrepareDisplay();
        PrepareButtons();
        PrepareNumbers();
        SetSelectedButtonIndex(-1);
    }

    private void PrepareDisplay()
    {
        Logger.Debug("Preparing map");

        _backgroundActor = InteractivesComponent.Instance.GetInteractiveObject("background")!.Actor;
        // The whole parent layer of the background is hidden, not just its actor, so every panel
        // grid stays invisible until the show fade finishes.
        _backgroundActor!.ParentLayer.TileGrids.ForEach(tileGrid => tileGrid.Visible = false);

        // Input stays off until ShowPanelCallbackListener turns it on.
        Inputable = false;
    }

    private void PrepareButtons()
    {
        Logger.Debug("Preparing buttons");

        // Capacity 12 is only an initial size; the list ends up with 14 entries.
        _buttonList = new List<ElevatorButton>(12);
        _buttonMap = new Dictionary<string, ElevatorButton>(12);

        // ToList takes a snapshot of the matching interactives before the loop replaces each one's
        // Actor.
        InteractivesComponent.Instance.InteractiveObjects
            .Where(interactiveObject => interactiveObject.Id.StartsWith("button_"))
            .ToList()
            .ForEach(interactiveObject =>
            {
                string id = interactiveObject.Id;
                Actor originalActor = interactiveObject.Actor;

                // Each button gets six texture state names; the bell uses each of its three names
                // twice, where the other buttons have a distinct b name in every second slot.
                var elevatorButton = id switch
                {
                    "button_bell" => new ElevatorButton(
                        id: id,
                        startX: 0,
                        startY: 0,
                        startZ: 0,
                        new[]
                        {
                            "number_bell_repose",
                            "number_bell_repose",
                            "number_bell_pressed",
                            "number_bell_pressed",
                            "number_bell_selected",
                            "number_bell_selected"
                        }),
                    "button_exit" => new ElevatorButton(
                        id: id,
                        startX: 0,
                        startY: 0,
                        startZ: 0,
                        new[]
                        {
                            "number_exit_repose",
                            "number_exit_b_repose",
                            "number_exit_pressed",
                            "number_exit_b_pressed",
                            "number_exit_selected",
                            "number_exit_b_selected"
                        }),
                    _ => null
                };

                if (elevatorButton == null)
                {
                    // Numbered buttons derive names from the text after the first underscore:
                    // "button_10" gives "10" and names such as "number_10_repose" and
                    // "number_10_b_selected".
                    string buttonId = id[(id.IndexOf('_') + 1)..];
                    elevatorButton = new ElevatorButton(
                        id: id,
                        startX: 0,
                        startY: 0,
                        startZ: 0,
                        new[]
                        {
                            $"number_{buttonId}_repose",
                            $"number_{buttonId}_b_repose",
                            $"number_{buttonId}_pressed",
                            $"number_{buttonId}_b_pressed",
                            $"number_{buttonId}_selected",
                            $"number_{buttonId}_b_selected"
                        }
                    );
                }

                // Ids outside this switch still get a button in _buttonMap but no named field, so
                // they stay out of _buttonList and navigation.
                switch (id)
                {
                    case "button_bell":
                        _buttonBell = elevatorButton;
                        break;
                    case "button_exit":
                        _buttonClose = elevatorButton;
                        break;
                    case "button_0":
                        _button0 = elevatorButton;
                        break;
                    case "button_1":
                        _button1 = elevatorButton;
                        break;
                    case "button_2":
                        _button2 = elevatorButton;
                        break;
                    case "button_3":
                        _button3 = elevatorButton;
                        break;
                    case "button_4":
                        _button4 = elevatorButton;
                        break;
                    case "button_5":
                        _button5 = elevatorButton;
                        break;
                    case "button_6":
                        _button6 = elevatorButton;
                        break;
                    case "button_7":
                        _button7 = elevatorButton;
                        break;
                    case "button_8":
                        _button8 = elevatorButton;
                        break;
                    case "button_9":
                        _button9 = elevatorButton;
                        break;
                    case "button_10":
                        _button10 = elevatorButton;
                        break;
                }

                elevatorButton.Id = id;
                _buttonMap[id] = elevatorButton;
                // The interactive now points at the ElevatorButton, so its interactions reach the
                // new actor; the original actor is only read for its grid and position.
                interactiveObject.Actor = elevatorButton;

                // Move sprite from parent grid to elevator button
                TileGrid parentGrid = originalActor.ParentGrid;
                // The new button takes the original sprite's place in the same grid and at the
                // same X and Y.
                TileLayerComponent.Instance.RemoveSprite(originalActor);
                TileLayerComponent.Instance.AddSprite(parentGrid, elevatorButton);

                elevatorButton.X = originalActor.X;
                elevatorButton.Y = originalActor.Y;

                // Starts deselected, then state machine and zones are initialised before the first
                // state update.
                elevatorButton.SetSelected(false, false);
                elevatorButton.InitStateMachine();
                elevatorButton.InitZones();
                elevatorButton.UpdateState();

                // Each activation is reported to OnButtonActivated, which feeds the sequence
                // stack.
                elevatorButton.OnActivate = OnButtonActivated;
            });

        // Add block in demo
        if (VersionUtil.IsDemoVersion())
        {
            // In the demo build these eight floors are blocked; button_0, button_5, button_10, the
            // bell and close stay usable.
            new List<string>
                {
                    "button_1",
                    "button_2",
                    "button_3",
                    "button_4",
                    "button_6",
                    "button_7",
                    "button_8",
                    "button_9"
                }
                .ForEach(buttonName => _buttonMap[buttonName].Blocked = true);
        }

        // Add logic to close button
        _buttonClose.InteractiveObject.AddInteractionToEvent(
            TileEventType.ON_ACTIVATE,
            new LambdaAction(activator => { HidePanel(); })
        );

        // Build button list (order is important)
        _buttonList.AddRange(new List<ElevatorButton>
        {
            _buttonClose,
            _buttonClose,

            _button0,

            _buttonBell,

            _button1,
            _button2,
            _button3,

            _button4,
            _button5,
            _button6,

            _button7,
            _button8,
            _button9,

            _button10,
        });
    }

    /// <summary>
    /// Shows the number display for the persisted FLOOR, default "0", and selects that floor's
    /// button. Example: FLOOR "5" leaves only the interactive "number_5" visible and selects
    /// button_5 at list index 8.
    /// </summary>
    private void PrepareNumbers()
    {
        Logger.Debug("Preparing numbers");

        string currentFloor;
        if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist("FLOOR"))
        {
            currentFloor = PersistenceManager.Instance.VariablePersistenceManager.GetVarString("FLOOR");
        }
        else
        {
            currentFloor = "0";
        }

        InteractivesComponent.Instance.InteractiveObjects
            .Where(interactiveObject => interactiveObject.Id.StartsWith("number_"))
            .ToList()
            .ForEach(interactiveObject =>
            {
                // The suffix after "number_" is compared with the floor text as a whole string, so
                // "number_1" is hidden on floor "10".
                string optionality = interactiveObject.Id["number_".Length..];
                interactiveObject.Visible = currentFloor == optionality;
            });

        // Every button is cleared first, including any not in _buttonList, so only the floor
        // button ends up selected.
        foreach (var button in _buttonMap.Values)
        {
            button.SetSelected(false, false);
        }

        // The floor text has to match a button id; IndexOf then gives the first list position of
        // that button.
        ElevatorButton? currentFloorButton = _buttonMap!["button_" + currentFloor];
        if (currentFloorButton != null)
        {
            currentFloorButton.SetSelected(true, false);
            SetSelectedButtonIndex(_buttonList.IndexOf(currentFloorButton));
        }
    }

    /// <summary>
    /// Applies a press queued by KeyPressed or ButtonPressed. The request flag is cleared either
    /// way, so a request within 1000 ms of the last accepted one is dropped rather than delayed.
    /// The press is skipped while any button is still pressed or nothing is selected, yet the time
    /// is still stamped.
    /// </summary>
    public override void Update(int elapsedMilliseconds)
    {
        // Test pre-press (pre-admission)
        if (_requestedButtonPress)
        {
            _requestedButtonPress = false;
            if (GameTimer.TotalMilliseconds - requestedButtonPressLastTime > _time_button)
            {
                // Press
                if (!IsOneButtonPressed() && _selectedButton != null)
                {
                    _selectedButton.Press();
                }

                requestedButtonPressLastTime = GameTimer.TotalMilliseconds;
            }
            else
            {
                Logger.Warn("Stop the spamming already");
            }
        }

        base.Update(elapsedMilliseconds);
    }

    public override void ExitCustomMap()
    {
        Logger.Debug("exit map");
        base.ExitCustomMap();
    }

    /// <summary>
    /// Any listed button still pressed blocks navigation, presses and escape; the duplicated close
    /// entry is simply checked twice.
    /// </summary>
    private bool IsOneButtonPressed()
    {
        for (int i = 0; i < _buttonList.Count; i++)
        {
            if (_buttonList[i].Pressed)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles walk and activate actions while the panel is open. The 150 ms gate is stamped even
    /// when a pressed button turned the action into a no-op, so input during a press also restarts
    /// the wait.
    /// </summary>
    public void ReceiveAction(GameAction action)
    {
        if (Inputable)
        {
            Logger.Debug("receiving map action : {0}", action);

            if (GameTimer.TotalMilliseconds - _lastActionTime > _timeInput)
            {
                if (!IsOneButtonPressed())
                {
                    // Walk
                    if (action.IsWalkAction)
                    {
                        // Horizontal moves switch to the other entry of the current row of two
                        // whatever the sign of XOrientation. Example: index 2 (button_0) gives 3
                        // (bell). With no selection (-1), -1 % 2 is -1 in C#, so the move gives
                        // -2, which wraps to 12.
                        int newIndex = _selectedIndex;
                        if (action.XOrientation is 1 or -1)
                        {
                            bool even = _selectedIndex % 2 == 0;
                            int orientation = even ? 1 : -1;
                            newIndex += orientation;
                        }

                        // Vertical moves jump a whole row and wrap once around the 14 entries:
                        // from index 12, YOrientation 1 gives 14, wrapped to 0. A diagonal applies
                        // both: index 4 with both axes at 1 gives 5, then 7.
                        newIndex += 2 * action.YOrientation;

                        if (newIndex < 0)
                        {
                            newIndex += _buttonList.Count;
                        }

                        if (newIndex >= _buttonList.Count)
                        {
                            newIndex -= _buttonList.Count;
                        }

                        SetSelectedButtonIndex(newIndex);
                    }

                    // Validate
                    if (ReferenceEquals(action, GameAction.ActivateObjectAction))
                    {
                        // The activate action presses at once, without the one-second gap Update
                        // applies to Enter and gamepad presses.
                        if (_selectedButton != null)
                        {
                            _selectedButton.Press();
                        }
                    }
                }

                _lastActionTime = GameTimer.TotalMilliseconds;
            }
        }
    }

    /// <summary>
    /// Gate for all panel input; set true only when the show fade finishes, and false on hide, at
    /// map preparation and before the corvo macro.
    /// </summary>
    public bool Inputable
    {
        get => _inputable;
        set => _inputable = value;
    }

    /// <summary>
    /// Keyboard side of the panel: Enter queues a press for Update, B toggles the blocked state of
    /// the selected button when Game.Debug is set, and Escape fires the close button's activate
    /// event.
    /// </summary>
    public void KeyPressed(KeyEvent e)
    {
        if (Inputable)
        {
            // Test press
            if (e.Key == Keys.Enter &&
                (GameTimer.TotalMilliseconds - _lastActionTime > _timeInput))
            {
                // Only a request flag; Update decides whether the press happens.
                _requestedButtonPress = true;
                _lastActionTime = GameTimer.TotalMilliseconds;
            }

            // Switch block from demo
            if (e.Key == Keys.B &&
                Game.Debug &&
                (GameTimer.TotalMilliseconds - _lastActionTime > _timeInput) &&
                _selectedButton != null)
            {
                // Does not stamp _lastActionTime, so it does not delay the other keys.
                _selectedButton.Blocked = !_selectedButton.Blocked;
            }

            // Test escape key
            if (e.Key == Keys.Escape &&
                (GameTimer.TotalMilliseconds - _lastActionTime > _timeInput))
            {
                // Resolving the close button's ON_ACTIVATE event with the hero as activator runs
                // the HidePanel interaction added in PrepareButtons. A blocked close button or a
                // press in progress makes Escape do nothing except stamp the time.
                if (!IsOneButtonPressed() && !_buttonClose.Blocked)
                {
                    _buttonClose.InteractiveObject
                        .GetEventForType(TileEventType.ON_ACTIVATE)
                        .Resolve(InteractivesComponent.Instance.GetHero(true), _buttonClose);
                }

                _lastActionTime = GameTimer.TotalMilliseconds;
            }
        }
    }

    public void KeyLongPressed(KeyEvent e)
    {
    }

    public void KeyReleased(KeyEvent e)
    {
    }

    /// <summary>
    /// Gamepad counterpart of KeyPressed: activate or UI select queue a press, and UI back fires
    /// the close button's event, under the same 150 ms gate and pressed-button check.
    /// </summary>
    public void ButtonPressed(GamepadEvent gamepadEvent)
    {
        if (Inputable)
        {
            // Test press
            if (InputComponent.BUTTON_ACTIVATE.IsTriggeredFor(gamepadEvent) ||
                InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
            {
                if (GameTimer.TotalMilliseconds - _lastActionTime > _timeInput)
                {
                    _requestedButtonPress = true;
                    _lastActionTime = GameTimer.TotalMilliseconds;
                }
            }

            // Test escape button
            if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent) &&
                GameTimer.TotalMilliseconds - _lastActionTime > _timeInput)
            {
                if (!IsOneButtonPressed() && !_buttonClose.Blocked)
                {
                    _buttonClose.InteractiveObject
                        .GetEventForType(TileEventType.ON_ACTIVATE)
                        .Resolve(InteractivesComponent.Instance.GetHero(true), _buttonClose);
                }

                _lastActionTime = GameTimer.TotalMilliseconds;
            }
        }
    }

    public void ButtonLongPressed(GamepadEvent gamepadEvent)
    {
    }

    public void ButtonReleased(GamepadEvent gamepadEvent)
    {
    }

    public void MousePressed(MouseEvent e)
    {
    }

    public void MouseLongPressed(MouseEvent e)
    {
    }

    public void MouseReleased(MouseEvent e)
    {
    }

    public void MouseClicked(MouseEvent e)
    {
    }

    public void MouseDoubleClicked(MouseEvent e)
    {
    }

    public void MouseScrolled(MouseEvent e)
    {
    }

    public void MouseMoved(MouseEvent e)
    {
    }

    public void MouseEntered(MouseEvent e)
    {
    }

    public void MouseExited(MouseEvent e)
    {
    }

    /// <summary>
    /// -1 clears the selection; any other index has to lie within _buttonList's 14 entries.
    /// </summary>
    public void SetSelectedButtonIndex(int index)
    {
        _selectedIndex = index;
        SetSelectedButton(index == -1 ? null : _buttonList[index]);
    }

    /// <summary>
    /// Marks only the reference-equal button as selected and every other one as not, and null
    /// deselects all; the close button appears twice in the list, so it is set twice.
    /// </summary>
    public void SetSelectedButton(ElevatorButton? selectedButton)
    {
        _selectedButton = selectedButton;
        _buttonList.ForEach(elevatorButton => elevatorButton.SetSelected(ReferenceEquals(elevatorButton, selectedButton), true));
    }

    /// <summary>
    /// Starts the fade that opens the panel; the panel itself appears in
    /// ShowPanelCallbackListener.OnFinish. While any fade listener is registered it retries every
    /// 50 ms instead, so it does not add its listener beside an existing one.
    /// </summary>
    public void ShowPanel()
    {
        Logger.Debug("show panel");

        if (ScreenFaderComponent.Instance.HasFadeListener())
        {
            // No one while other exist
            TimerComponent.Instance.AddTimedCallback(50, () => ShowPanel());
            return;
        }

        ScreenFaderComponent.Instance.AddFadeListener(new ShowPanelCallbackListener(this));
        // Input is frozen for 500 ms, twice the 250 ms fade in, while the listener swaps the
        // scene.
        InputComponent.Instance.FreezeInput(500);
        ScreenFaderComponent.Instance.StartFadeIn(250);

        // Refreshes floor display and selection, and drops any half-entered sequence, each time
        // the panel opens.
        PrepareNumbers();

        _buttonStack.Clear();
        LockSequence(false);

        // Corvo code
        if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist("corvo_code"))
        {
            // Each character of corvo_code becomes one button id, e.g. "2719" gives button_2,
            // button_7, button_1, button_9; only single-character suffixes can appear, so
            // button_10 is never part of it.
            _newCorvoList = new List<string>();
            string corvoCode = PersistenceManager.Instance.VariablePersistenceManager
                .GetVarString("corvo_code");
            for (int i = 0; i < corvoCode.Length; i++)
            {
                char externalCodeStr = corvoCode[i];
                _newCorvoList.Add("button_" + externalCodeStr);
            }
        }
    }

    /// <summary>
    /// Mirror of ShowPanel without the wait on existing fade listeners; the panel is torn down in
    /// HidePanelCallbackListener.OnFinish.
    /// </summary>
    public void HidePanel()
    {
        Logger.Debug("hide panel");

        ScreenFaderComponent.Instance.AddFadeListener(new HidePanelCallbackListener(this));
        InputComponent.Instance.FreezeInput(500);
        ScreenFaderComponent.Instance.StartFadeIn(250);
    }

    /// <summary>
    /// Records each activation and watches for the unlock sequence. Unlocked, three bells as the
    /// latest entries lock the sequence and clear the stack; locked, the fourth entry schedules the
    /// check 200 ms later. Example: bell, bell, bell, then button_2, button_4, button_6, button_8
    /// runs macro_water_sintra.
    /// </summary>
    public void OnButtonActivated(ElevatorButton button)
    {
        Logger.Debug("Button activated : {0}", button);

        // Record pressed button
        _buttonStack.Add(button.Id);

        // Search for corvo code or already process
        if (_lockSequence)
        {
            Logger.Debug("Locked sequence");

            // Test for corvo code
            if (_buttonStack.Count == 4)
            {
                // The callback reads _buttonStack when it fires, so presses made in the 200 ms
                // wait take part in the comparison; the LockSequence(false) at its end unlocks and
                // clears the stack whatever matched.
                TimerComponent.Instance.AddTimedCallback(200, () =>
                {
                    // Corvo code logic
                    if (_newCorvoList is {Count: > 0} &&
                        _newCorvoList.SequenceEqual(_buttonStack) &&
                        !PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("GAMEST", "floortwo"))
                    {
                        // Reached only when the collected ids equal the corvo_code list and GAMEST
                        // does not hold floortwo; this test comes before the fixed sequence, so it
                        // wins if both match, and input is cut before the macro runs.
                        var macro = InteractionMacro.GetMacro("macro_secret_corvo");
                        if (macro != null)
                        {
                            Inputable = false;
                            macro.Resolve(null, null);
                        }
                    }
                    // Sintra sequence
                    else if (new List<string>
                                 {
                                     "button_2",
                                     "button_4",
                                     "button_6",
                                     "button_8"
                                 }.SequenceEqual(_buttonStack))
                    {
                        // Fixed sequence 2, 4, 6, 8; unlike the corvo macro, input stays on.
                        var macro = InteractionMacro.GetMacro("macro_water_sintra");
                        if (macro != null)
                        {
                            macro.Resolve(null, null);
                        }
                    }

                    LockSequence(false);
                });
            }
        }
        else
        {
            // Only check if something entered
            if (_buttonStack.Count >= 3)
            {
                // Check special keys
                int index = _buttonStack.Count;
                // Walks back from the newest entry, and Count >= 3 keeps all three reads in range;
                // button_5, bell, bell, bell locks because only the last three entries are
                // checked.
                if ("button_bell" == _buttonStack[--index])
                {
                    if ("button_bell" == _buttonStack[--index])
                    {
                        if ("button_bell" == _buttonStack[--index])
                        {
                            LockSequence(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches every listed button except close between script-activable and not, so close keeps
    /// working, and clears the stack so the next four activations start from empty.
    /// </summary>
    private void LockSequence(bool locke)
    {
        Logger.Debug("{0}ocking sequence", locke ? "L" : "Unl");

        _lockSequence = locke;

        foreach (var b in _buttonList)
        {
            if (!ReferenceEquals(b, _buttonClose))
            {
                b.ScriptActivable = !locke;
            }
        }

        _buttonStack.Clear();
    }

    /// <summary>
    /// Runs when ShowPanel's fade in finishes, while the screen is covered: hides the hero, centres
    /// the camera on the background, shows its layer and hooks the map into input before fading
    /// back out.
    /// </summary>
    private sealed class ShowPanelCallbackListener : CallbackListenerImpl
    {
        private readonly Map_elevator _map;

        public ShowPanelCallbackListener(Map_elevator map) : base(null, null)
        {
            _map = map;
        }

        public override void OnFinish()
        {
            // Removed first, so ShowPanel's wait on HasFadeListener can end once this listener is
            // done.
            ScreenFaderComponent.Instance.RemoveFadeListener(this);

            // Hide hero
            InteractivesComponent.Instance.GetHero(true)!.Enabled = false;

            // Set background in camera
            Camera camera = Camera.Get();
            camera.TrackedSprite = _map._backgroundActor;
            camera.CenterOnSprite();

            // Set background visible
            _map._backgroundActor!.ParentLayer.TileGrids.ForEach(tileGrid =>
            {
                tileGrid.Visible = true;
                TileGridSet? set = TileLayerComponent.Instance.GetTileGridSet(tileGrid);
                if (set != null)
                {
                    // Grids whose visibility changed are flagged for z-ordering and culling
                    // refresh.
                    set.NeedZOrdering = true;
                    set.NeedCullingUpdate = true;
                }
            });

            // Init mechanic
            InputComponent.Instance.AddRegisteredListeners(_map);
            InputComponent.Instance.HandleActionUi = false;
            KeyboardManager.Instance.AddListener(_map);
            GamepadManager.Instance.AddListener(_map);
            // Input opens only after everything above is in place.
            _map.Inputable = true;
            _map._panelDisplayed = true;

            ScreenFaderComponent.Instance.StartFadeOut(250);

            Logger.Debug("show panel done");
            base.OnFinish();
        }
    }

    /// <summary>
    /// Reverses ShowPanelCallbackListener while the screen is covered: unhooks input, returns the
    /// camera to the hero, hides the background layer and enables the hero again.
    /// </summary>
    private sealed class HidePanelCallbackListener : CallbackListenerImpl
    {
        private readonly Map_elevator _map;

        public HidePanelCallbackListener(Map_elevator map) : base(null, null)
        {
            _map = map;
        }

        public override void OnFinish()
        {
            ScreenFaderComponent.Instance.RemoveFadeListener(this);

            _map._panelDisplayed = false;

            Camera camera = Camera.Get();
            camera.TrackedSprite = InteractivesComponent.Instance.GetHero(true);
            camera.CenterOnSprite();

            InputComponent.Instance.RemoveRegisteredListeners(_map);
            InputComponent.Instance.HandleActionUi = true;
            KeyboardManager.Instance.RemoveListener(_map);
            GamepadManager.Instance.RemoveListener(_map);
            _map.Inputable = false;

            _map._backgroundActor!.ParentLayer.TileGrids.ForEach(tileGrid =>
            {
                tileGrid.Visible = false;
                TileGridSet? set = TileLayerComponent.Instance.GetTileGridSet(tileGrid);
                if (set != null)
                {
                    set.NeedZOrdering = true;
                    set.NeedCullingUpdate = true;
                }
            });

            // Show hero
            InteractivesComponent.Instance.GetHero(true)!.Enabled = true;

            ScreenFaderComponent.Instance.StartFadeOut(250);

            Logger.Debug("hide panel done");
            base.OnFinish();
        }
    }

    /// <summary>
    /// Replaces the map's ON_ITEM_EAT event with a new OnItemEat whose only action is
    /// EatForbiddenAction, handing it the old event so normal eating still goes through that event
    /// when allowed.
    /// </summary>
    private void AddEatForbiddenLogicToMap()
    {
        // Clear ON_ITEM_EAT
        MapEvent? previousEatEvent = Map.GetEventForType(MapEventType.ON_ITEM_EAT);
        // Without an earlier event, EatForbiddenAction falls back to the base Resolve instead.
        if (previousEatEvent != null)
        {
            Map.MapEvents.RemoveInteraction(previousEatEvent);
        }

        // On item eat
        var onItemEat = new OnItemEat();
        Map.MapEvents.AddInteraction(onItemEat);

        // Add our block action
        onItemEat.AddInteraction(new EatForbiddenAction(this, previousEatEvent));
    }

    /// <summary>
    /// Gate in front of the map's previous eat handling, checked at each eat.
    /// </summary>
    private sealed class EatForbiddenAction : InteractionAction
    {
        private readonly Map_elevator _map;
        private readonly MapEvent? _originalEatEvent;

        public EatForbiddenAction(Map_elevator map, MapEvent? originalEatEvent) : base(
            InteractionActionType.ADVANCED_JAVA_ACTION)
        {
            _map = map;
            _originalEatEvent = originalEatEvent;
        }

        public override void Resolve(actor.Actor? activator, actor.Actor? activated)
        {
            // Forbidden: plays the error sound, closes the open UI and shows the dialog on a timed
            // callback, without reaching the earlier eat event.
            if (_map._eatForbidden)
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"), null);
                UiComponent.Instance.HideCurrentComponent();
                TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () =>
                {
                    UiComponent.Instance.ShowDialog(
                        DialogTheme.DEFAULT,
                        TextManager.Instance.GetText("name.Devil"),
                        TextManager.Instance.GetText("actor.INI.Water.Office.Devil.Mouth.03"),
                        TextureManager.Instance.GetTexture("people_brian_devil_mask_normal_c"),
                        null, // Round texture
                        new int[2],
                        false,
                        true,
                        0,
                        null,
                        () => { UiComponent.Instance.HideCurrentComponent(); }
                    );
                });

                // Exception for console output
                int.Parse("");

                return;
            }

            // Allowed: the earlier handler resolves with the same activator and activated actors.
            if (_originalEatEvent != null)
            {
                _originalEatEvent.Resolve(activator, activated);
                return;
            }

            base.Resolve(activator, activated);
        }
    }
}
