/*
 * Turns keyboard, gamepad and mouse-wheel events into game actions and passes them to registered
 * listeners during Update. The input-manager callbacks only record state: a pending action, a
 * pending UI request, the activate-held flag and a forced-menu flag. Update then polls run and
 * movement, times long activate presses, and hands the pending action and the current move action
 * to each listener. Delivery happens only while two gates are open: one closed for a time by
 * FreezeInput and one closed by FreezeInputForDialog; while either is shut, Update counts both
 * timers down and discards pending actions. When debug mode is on, debug shortcuts on both devices
 * change time scale, hero health and display flags, and a held gamepad combination in the in-game
 * menu can switch debug mode itself.
 */
using System;
using System.Collections.Generic;
using game.action;
using game.actor;
using game.common;
using game.component;
using game.fsm.move.being;
using game.fsm.move.hero;
using game.interactive;
using game.logger;
using game.persistence;
using game.setting;
using game.timer;
using game.ui;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.input
{
   public class InputComponent : MonogameComponent, IAllInputListener
   {
      private static readonly Logger Logger = LogManager.GetLogger(typeof(InputComponent));

      #region Singleton

      /// <summary>
      /// Lazy with its default mode builds the instance once, on the first read of Instance, so the
      /// constructor's listener registration runs on that first read and not at type load.
      /// </summary>
      private static readonly Lazy<InputComponent> Lazy = new(() => new InputComponent());

      public static InputComponent Instance => Lazy.Value;

      #endregion

      /// <summary>
      /// A binding of up to three configurable key codes plus one fixed code; an event triggers it
      /// when its key equals any of the four slots.
      /// </summary>
      public class Key
      {
         public Keys Keycode1;
         public Keys Keycode2;
         public Keys Keycode3;
         public Keys KeycodeHardcoded;

         public bool IsTriggeredFor(KeyEvent keyEvent)
         {
            return keyEvent.Key == KeycodeHardcoded
                || keyEvent.Key == Keycode1 
                || keyEvent.Key == Keycode2
                || keyEvent.Key == Keycode3;
         }

         public Key() { }

         /// <summary>
         /// Each argument is used as a position in the array returned by Enum.GetValues, not as a
         /// numeric Keys value; only the first three arguments are read, and a position past the
         /// end of that array throws.
         /// </summary>
         public Key(params int[] keycodes)
         {
            if (keycodes.Length > 0)
            {
                Keycode1 = (Keys)Enum.GetValues(typeof(Keys)).GetValue(keycodes[0]);
            }

            if (keycodes.Length > 1)
            {
                Keycode2 = (Keys)Enum.GetValues(typeof(Keys)).GetValue(keycodes[1]);
            }

            if (keycodes.Length > 2)
            {
                Keycode3 = (Keys)Enum.GetValues(typeof(Keys)).GetValue(keycodes[2]);
            }
         }
      }

      /// <summary>
      /// A binding of up to three gamepad buttons; an event triggers it when its button equals any
      /// of the slots.
      /// </summary>
      public class Button
      {
         public GamepadButton Button1;
         public GamepadButton Button2;
         public GamepadButton Button3;

         public string TextureLegendName;

         public bool IsTriggeredFor(GamepadEvent gamepadEvent)
         {
            // An event carrying Nothing never triggers, even when a slot also holds Nothing.
            if (gamepadEvent.Button == GamepadButton.Nothing)
            {
                return false;
            }

            return gamepadEvent.Button == Button1
                || gamepadEvent.Button == Button2
                || gamepadEvent.Button == Button3;
         }

         public Button() {}

         /// <summary>
         /// Only the first three buttons are stored; missing ones keep the field default.
         /// </summary>
         public Button(params GamepadButton[] buttons)
         {
            if (buttons.Length > 0)
            {
                Button1 = buttons[0];
            }

            if (buttons.Length > 1)
            {
                Button2 = buttons[1];
            }

            if (buttons.Length > 2)
            {
                Button3 = buttons[2];
            }
         }
      }

      #region Actions

      /// <summary>
      /// Every binding starts with all slots at their default value; LoadKeySettings and
      /// LoadButtonSettings write codes into the Key and Button objects that the settings
      /// reference.
      /// </summary>
      public static Key KEY_UP = new();
      public static Key KEY_DOWN = new();
      public static Key KEY_LEFT = new();
      public static Key KEY_RIGHT = new();

      public static Key KEY_RUN = new();

      public static Key KEY_INTERACT = new();
      public static Key KEY_INVENTORY = new();
      public static Key KEY_MENU = new();
      public static Key KEY_PREVIOUS = new();
      public static Key KEY_NEXT = new();

      public static Button BUTTON_UP = new();
      public static Button BUTTON_DOWN = new();
      public static Button BUTTON_LEFT = new();
      public static Button BUTTON_RIGHT = new();

      public static Button BUTTON_RUN = new();

      public static Button BUTTON_ACTIVATE = new();
      public static Button BUTTON_INVENTORY = new();
      public static Button BUTTON_MENU = new();
      public static Button BUTTON_PREVIOUS = new();
      public static Button BUTTON_NEXT = new();
      public static Button BUTTON_UI_SELECT = new();
      public static Button BUTTON_UI_BACK = new();

      #endregion

      /// <summary>
      /// Milliseconds the activate input must stay held before Update queues the long activate
      /// action; the comparison is strict, so exactly 600 ms is not yet long.
      /// </summary>
      private readonly long TIME_LONG_ACTIVATE = 600;

      /// <summary>
      /// Receivers of dispatched actions, called in registration order; AddRegisteredListeners
      /// keeps out null and duplicates.
      /// </summary>
      private readonly List<IActionListener> _registeredListeners;

      /// <summary>
      /// Single pending action slot, filled by the event callbacks through ActionToDispatch and
      /// emptied by Update after delivery or while input is blocked; a later event in the same
      /// frame overwrites an earlier one.
      /// </summary>
      private GameAction _actionToDispatch;
      /// <summary>
      /// Pending request to open a UI screen, acted on by Update only if HandleActionUi is true and
      /// cleared by Update either way.
      /// </summary>
      private GameActionUI _actionUiToDispatch;

      private bool _handleActionUi;

      /// <summary>
      /// Countdown in milliseconds before _inputable is set back to true; Update lowers it only
      /// while delivery is blocked.
      /// </summary>
      private int _timeBeforeInputable = 0;
      // true : input enable for character, hero moving, dialog, etc..
      // false : input disable, the action are not dispatch anymore
      private bool _inputable;

      /// <summary>
      /// Countdown before _dialogInputable turns true; int.MaxValue here means it waits for
      /// FreezeInputForDialog(false).
      /// </summary>
      private int _timeBeforeDialogInputable = 0;
      // true : input enable for character, hero moving, dialog, etc..
      // false : input disable, the action are not dispatch anymore
      private bool _dialogInputable;

      /// <summary>
      /// Recomputed on every Update from the keys or buttons currently held, so a held direction is
      /// delivered on every Update and not just once.
      /// </summary>
      private GameAction _moveAction;

      /// <summary>
      /// Snapshot of the run key or run button, taken at the start of each Update.
      /// </summary>
      private bool _isRunPressed;

      /// <summary>
      /// Set by the Ctrl+Shift+Alt+Escape combination; Update opens the in-game menu from it even
      /// while input is blocked.
      /// </summary>
      private bool _forceMenu;

      /// <summary>
      /// True from an activate press until its release, a long-press dispatch, or an Update with
      /// _inputable off.
      /// </summary>
      private bool _activatePressed;
      /// <summary>
      /// Milliseconds the activate input has been held, summed by Update and set back to zero
      /// whenever _activatePressed is false.
      /// </summary>
      private long _activateLongPressTime;

      public enum GameActionUI
      {
          NULL,
          INVENTORY,
          INGAME_MENU
      }

      /// <summary>
      /// Index 5 in _timeFactors is 1.00, the normal speed.
      /// </summary>
      const int _defaultTimeFactorIndex = 5;
      /// <summary>
      /// Time scale steps used by the PageUp/PageDown and gamepad Up/Down debug shortcuts; the
      /// index is clamped to 0..9, so it stops at 0.001 and 4.0.
      /// </summary>
      private readonly float[] _timeFactors = { 0.001f, 0.1f, 0.25f, 0.5f, 0.75f, 1.00f, 1.50f, 2.00f, 3.0f, 4.0f };
      private int _timeFactorIndex = _defaultTimeFactorIndex;
  
      /// <summary>
      /// Counts consecutive gamepad presses made while RB, LB, B, Y and X are all held in the
      /// in-game menu; any press without that hold sets it back to zero.
      /// </summary>
      private int _debugCount;

      /// <summary>
      /// Raised by F10 in debug mode; nothing in this class lowers it.
      /// </summary>
      public bool ScreenshotFlag;

      /// <summary>
      /// Runs once per process through Lazy and subscribes this instance to the keyboard, gamepad
      /// and mouse managers; Reset is the only place here that unsubscribes it.
      /// </summary>
      private InputComponent()
      {
         _registeredListeners = new List<IActionListener>();
         Inputable = false;

         KeyboardManager.Instance.AddListener(this);
         GamepadManager.Instance.AddListener(this);
         MouseManager.Instance.AddListener(this);
      }

      #region Update

      public override void Update(GameTime gameTime)
      {
         // The same elapsed value drives the long-press timer and both freeze countdowns.
         int elapsedTimeMs = GameTimer.ElapsedMilliseconds;

         _isRunPressed = KeyboardManager.Instance.IsKeyPressed(KEY_RUN) || GamepadManager.Instance.IsButtonPressed(BUTTON_RUN);

         // Long-press timing. Example: with 16 ms per Update, the held time reaches 592 after 37
         // Updates and 608 after 38, so the long action is queued on the 38th.
         if (_activatePressed)
         {
            // With input blocked the hold is dropped, so a press made before a freeze cannot turn
            // into a long activate after it.
            if (!_inputable)
            {
               _activatePressed = false;
            }
            else
            {
               _activateLongPressTime += elapsedTimeMs;
               if (_activateLongPressTime > TIME_LONG_ACTIVATE) // long activate
               {
                  // The long action waits while another action is still pending, and timing
                  // continues until the slot is free; clearing _activatePressed makes it fire once
                  // per hold.
                  if (_actionToDispatch == null)
                  {
                     _activatePressed = false;
                     _actionToDispatch = GameAction.ActivateLongObjectAction;
                  }
               }
            }
         }
         // Also covers the release and the long-press cases above, so the next hold starts
         // counting from zero.
         if (!_activatePressed)
         {
            _activateLongPressTime = 0;
         }

         // check movement keyboard
         GameAction keyboardAction = ComputeMoveFromKeyboard();
         // Any keyboard direction result wins over the gamepad. Opposing keys that cancel out give
         // null, which lets the gamepad decide.
         if (keyboardAction != null)
         {
            _moveAction = keyboardAction; // override joystick action
         }
         else
         {
            _moveAction = ComputeMoveFromJoystick();
         }

         // can do :
         // - dispatch/transmit convenient action BUT not at same time
         // - call ui (eg: menu, inventory)
         if (_forceMenu)
         {
            // Checked before the input gates, so this menu opens even while input is frozen.
            _forceMenu = false;
            UiComponent.Instance.ShowInGameMenu();
         }
         // Both gates must be open; this is the same condition the Inputable getter returns.
         if (_inputable && _dialogInputable)
         {
            if (_registeredListeners != null)
            {
               // Each listener receives the pending action first and then the move action, so one
               // Update can deliver two actions to the same listener.
               for (int i = 0; i < _registeredListeners.Count; i++)
               {
                  if (_actionToDispatch != null)
                  {
                     _registeredListeners[i].ReceiveAction(_actionToDispatch);
                  }
                  if (_moveAction != null)
                  {
                     _registeredListeners[i].ReceiveAction(_moveAction);
                  }
               }
               // Cleared once after every listener has received the action; the move action is not
               // cleared because the next Update rebuilds it.
               _actionToDispatch = null;
            }
            if (_actionUiToDispatch != GameActionUI.NULL) 
            {
               // With HandleActionUi off, the request is still dropped below, so a UI request is
               // never kept for later.
               if (_handleActionUi)
               {
                  if (_actionUiToDispatch == GameActionUI.INVENTORY)
                  {
                     UiComponent.Instance.ShowInventory(null);
                  }
                  else if (_actionUiToDispatch == GameActionUI.INGAME_MENU)
                  {
                     UiComponent.Instance.ShowInGameMenu();
                  }
               }
               _actionUiToDispatch = GameActionUI.NULL;
            }
         }
         else
         {
            // Inputable
            _timeBeforeInputable -= elapsedTimeMs;
            // The general gate reopens once its countdown reaches zero or below, and the remainder
            // is clamped to zero.
            if (_timeBeforeInputable <= 0)
            {
               Logger.Debug("Time's up for blocking inputable");
               _timeBeforeInputable = 0;
               Inputable = true;
            }

            // Both countdowns run in this branch regardless of which gate is closed, so a dialog
            // delay and a freeze can elapse at the same time.
            _timeBeforeDialogInputable -= elapsedTimeMs;
            if (_timeBeforeDialogInputable <= 0)
            {
               _timeBeforeDialogInputable = 0;
               _dialogInputable = true;
            }

            // Actions recorded while blocked are dropped rather than delivered later.
            _actionToDispatch = null;
            _actionUiToDispatch = GameActionUI.NULL;
         }
      }

      #endregion

      #region Reset

      /// <summary>
      /// Disables the component, drops the pending action and every listener, and unsubscribes from
      /// all three input managers; pending UI requests, the gates and the timers are left as they
      /// are.
      /// </summary>
      public override void Reset()
      {
         Enabled = false;
         _actionToDispatch = null;
         _registeredListeners.Clear();
         KeyboardManager.Instance.RemoveListener(this);
         GamepadManager.Instance.RemoveListener(this);
         MouseManager.Instance.RemoveListener(this);
      }

      #endregion

      #region KeyListener

      /// <summary>
      /// Pressed and long-pressed keys are accepted while _inputable is true or debug mode is on;
      /// the dialog gate is not checked here, and auto-repeat events are ignored.
      /// </summary>
      public void KeyPressed(KeyEvent e)
      {
         if (_inputable
             || global::game.Game.Debug)
         {
            // Action
            if (!e.AutoRepeat)
            {
                // A null result leaves any pending action unchanged, because the ActionToDispatch
                // setter ignores null.
                ActionToDispatch = FindActionForKey(e, true);
            }
         }
      }

      public void KeyLongPressed(KeyEvent e)
      {
         if (_inputable || global::game.Game.Debug)
         {
            // Action
            if (!e.AutoRepeat)
            {
               ActionToDispatch = FindActionForKey(e, true);
            }
         }
      }

      /// <summary>
      /// Auto-repeat is not filtered on release; the call with down=false only clears
      /// _activatePressed and returns null, which the setter ignores.
      /// </summary>
      public void KeyReleased(KeyEvent e)
      {
         if (_inputable || global::game.Game.Debug)
         {
            ActionToDispatch = FindActionForKey(e, false);
         }
      }

      #endregion
      #region GamepadListener

      /// <summary>
      /// Unlike the keyboard callbacks, gamepad events have no debug-mode bypass and need
      /// _inputable.
      /// </summary>
      public void ButtonPressed(GamepadEvent gamepadEvent)
      {
         if (_inputable && !gamepadEvent.AutoRepeat)
         {
            ActionToDispatch = FindActionForButton(gamepadEvent, true);
         }
      }

      public void ButtonLongPressed(GamepadEvent gamepadEvent)
      {
         if (_inputable && !gamepadEvent.AutoRepeat)
         {
            ActionToDispatch = FindActionForButton(gamepadEvent, true);
         }
      }

      /// <summary>
      /// Like KeyReleased, this mostly ends an activate hold; a null result does not clear the
      /// pending action.
      /// </summary>
      public void ButtonReleased(GamepadEvent gamepadEvent)
      {
         if (_inputable)
         {
            ActionToDispatch = FindActionForButton(gamepadEvent, false);
         }
      }

      #endregion
      #region MouseListener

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
      /// <summary>
      /// The wheel cycles objects: a positive vertical difference gives the next object, a negative
      /// one the previous, and zero does nothing.
      /// </summary>
      public void MouseScrolled(MouseEvent e)
      {
         if (_inputable)
         {
            if (e.ScrollVDiff > 0)
            {
               ActionToDispatch = GameAction.NextObject1Action;
            }
            else if (e.ScrollVDiff < 0)
            {
               ActionToDispatch = GameAction.PreviousObject1Action;
            }
         }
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

      #endregion

      /// <summary>
      /// Polls the held state of the four direction bindings; the keyboard manager decides what
      /// counts as pressed.
      /// </summary>
      private GameAction ComputeMoveFromKeyboard()
      {
         bool down = KeyboardManager.Instance.IsKeyPressed(KEY_DOWN);
         bool up = KeyboardManager.Instance.IsKeyPressed(KEY_UP);
         bool left = KeyboardManager.Instance.IsKeyPressed(KEY_LEFT);
         bool right = KeyboardManager.Instance.IsKeyPressed(KEY_RIGHT);

         return ComputeMoveKeys(down, up, left, right);
      }

      /// <summary>
      /// Returns null when no direction button is held, so the caller can tell that the gamepad has
      /// no move.
      /// </summary>
      private GameAction ComputeMoveFromJoystick()
      {
         bool down = GamepadManager.Instance.IsButtonPressed(BUTTON_DOWN);
         bool up = GamepadManager.Instance.IsButtonPressed(BUTTON_UP);
         bool left = GamepadManager.Instance.IsButtonPressed(BUTTON_LEFT);
         bool right = GamepadManager.Instance.IsButtonPressed(BUTTON_RIGHT);

         if (down || up || left || right)
         {
            return ComputeMoveKeys(down, up, left, right);
         }
         return null;
      }

      /// <summary>
      /// Maps held directions to one walk action, with down checked before up and left before
      /// right. Example: down+left gives WalkDownLeft; down+up with no side key gives null;
      /// down+up+left gives WalkDownLeft, because the left test comes before the up test.
      /// </summary>
      private GameAction ComputeMoveKeys(bool downPressed, bool upPressed, bool leftPressed, bool rightPressed)
      {
         if (downPressed)
         {
            if (leftPressed)
            {
               return GameAction.WalkDownLeftAction;
            }
            if (rightPressed)
            {
               return GameAction.WalkDownRightAction;
            }
            if (upPressed)
            {
               // Opposite vertical directions with no side key cancel out.
               return null;
            }
            return GameAction.WalkDownAction;
         }
         if (upPressed)
         {
            if (leftPressed)
            {
               return GameAction.WalkUpLeftAction;
            }
            if (rightPressed)
            {
               return GameAction.WalkUpRightAction;
            }
            if (downPressed)
            {
               return null;
            }
            return GameAction.WalkUpAction;
         }
         if (leftPressed)
         {
            // Opposite horizontal directions cancel out.
            if (rightPressed)
            {
               return null;
            }
            return GameAction.WalkLeftAction;
         }
         if (rightPressed)
         {
            return GameAction.WalkRightAction;
         }
         return null;
      }

      /// <summary>
      /// Translates one key event into an action, with side effects on the activate flag, the UI
      /// request, the force-menu flag and the debug toggles. It returns DummyAction when the key
      /// was used up without a game action and null when nothing should be queued.
      /// </summary>
      private GameAction FindActionForKey(KeyEvent evnt, bool down)
      {
         // Releasing an interact key ends the hold that Update times for the long activate.
         if (!down)
         {
            if (KEY_INTERACT.IsTriggeredFor(evnt))
            {
               _activatePressed = false;
            }
         }

         if (down)
         {
            // Checked before the _inputable test, so this combination can force the menu while
            // input is frozen; it returns before the plain Escape test below.
            if (evnt.Key == Keys.Escape
                && evnt.ShiftDown
                && evnt.CtrlDown
                && evnt.AltDown)
            {
               _forceMenu = true;
               return GameAction.DummyAction;
            }
            // In debug mode with input frozen, only the combination above, Shift+F5 and the debug
            // keys below still work.
            if (_inputable)
            {
               // The short activate is queued at once on press, and the hold flag starts
               // long-press timing in Update.
               if (KEY_INTERACT.IsTriggeredFor(evnt))
               {
                  _activatePressed = true;
                  return GameAction.ActivateObjectAction;
               }

               if (KEY_NEXT.IsTriggeredFor(evnt))
               {
                  return GameAction.NextObject1Action;
               }

               if (KEY_PREVIOUS.IsTriggeredFor(evnt))
               {
                  return GameAction.PreviousObject1Action;
               }

               if (KEY_INVENTORY.IsTriggeredFor(evnt))
               {
                  _actionUiToDispatch = GameActionUI.INVENTORY;
                  return GameAction.DummyAction;
               }

               // Escape opens the menu even when it is not part of KEY_MENU's bindings.
               if (evnt.Key == Keys.Escape || KEY_MENU.IsTriggeredFor(evnt))
               {
                  _actionUiToDispatch = GameActionUI.INGAME_MENU;
                  return GameAction.DummyAction;
               }
            }

            // Shift+F5 saves only while the current UI component is an InGameMenu; otherwise it
            // continues to the debug keys.
            if (evnt.Key == Keys.F5 && evnt.ShiftDown) // Special save with keyboard
            {
               if (UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(InGameMenu))) // Save is not possible while game is running
               {
                  PersistenceManager.Instance.ManualSave();
                  return GameAction.DummyAction;
               }
            }

            // Debug keys run their effect directly and fall through to return null, so they queue
            // no action.
            if (global::game.Game.Debug)
            {
               if (evnt.Key == Keys.F10)
               {
                  ScreenshotFlag = true;
               }
               else if (evnt.Key == Keys.F6) // Hit Hero
               {
                  // Same damage sequence as the gamepad Left shortcut: -5 life, a blood spill
                  // facing opposite the hero, and a hit state change.
                  Hero hero = InteractivesComponent.Instance.GetHero(true);
                  hero.ChangeLife(hero, -5);

                  _ = new BloodSpill(hero, hero.CurrentOrientation.GetOpposedOrientation());
                  hero.ActorStateMachine.TriggerChange(new HitChange(hero, 500));
               }
               else if (evnt.Key == Keys.F7) // Cure Hero
               {
                  InteractivesComponent.Instance.GetHero(true).ChangeLife(InteractivesComponent.Instance.GetHero(true), 20);
               }
               else if (evnt.Key == Keys.F11) // Clipping on/off
               {
                  TileLayerComponent.Instance.UseClipping = !TileLayerComponent.Instance.UseClipping;
                  UiComponent.Instance.ShowToast("Use clipping : " + TileLayerComponent.Instance.UseClipping);
               }
               else if (evnt.Key == Keys.F12)
               {
                  VisualDebugComponent.Instance.DrawDebug = !VisualDebugComponent.Instance.DrawDebug;
               }
               else if (evnt.Key == Keys.PageUp)
               {
                  // Example: from the default index 5 (1.00), PageUp moves to 6 (1.50); at index 9
                  // (4.0) the index stays and the toast shows 4.0 again.
                  if (_timeFactorIndex < _timeFactors.Length - 1)
                  {
                      _timeFactorIndex += 1;
                  }
                  CommonGame.TimeFactor = _timeFactors[_timeFactorIndex];
                  UiComponent.Instance.ShowToast("Time factor : " + CommonGame.TimeFactor);
               }
               else if (evnt.Key == Keys.PageDown)
               {
                  if (_timeFactorIndex > 0)
                  {
                      _timeFactorIndex -= 1;
                  }
                  CommonGame.TimeFactor = _timeFactors[_timeFactorIndex];
                  UiComponent.Instance.ShowToast("Time factor : " + CommonGame.TimeFactor);
               }
               else if (evnt.Key == Keys.P) // Hero invincible
               {
                  Hero hero = InteractivesComponent.Instance.GetHero(true);
                  hero.Invincible = !hero.Invincible;
                  UiComponent.Instance.ShowToast($"Set hero to {(InteractivesComponent.Instance.GetHero(true).Invincible ? "" : "NOT ")}invincible");
               }
               else if (evnt.Key == Keys.C) // Hero crouch / uncrouch
               {
                  // Toggles by the hero's current Crawling state, sending the stop transition when
                  // it is set and the start transition otherwise.
                  if (InteractivesComponent.Instance.GetHero(true).Crawling)
                  {
                     InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(HeroTransitions.CROUCH_STOP);
                  }
                  else
                  {
                     InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(HeroTransitions.CROUCH_START);
                  }
               }
               else if (evnt.Key == Keys.G) // Hero sneaking/unsneaking
               {
                  // Toggles sneaking on the hero's interactive object and tints the hero gray
                  // while sneaking and white otherwise.
                  if (((InteractiveCharacter)InteractivesComponent.Instance.GetHero(true).InteractiveObject).Sneaking)
                  {
                     ((InteractiveCharacter)InteractivesComponent.Instance.GetHero(true).InteractiveObject).Sneaking = false;
                     InteractivesComponent.Instance.GetHero(true).Color = Color.White;
                     UiComponent.Instance.ShowToast("Hero NOT sneaking");
                  }
                  else
                  {
                     ((InteractiveCharacter)InteractivesComponent.Instance.GetHero(true).InteractiveObject).Sneaking = true;
                     InteractivesComponent.Instance.GetHero(true).Color = Color.Gray;
                     UiComponent.Instance.ShowToast("Hero sneaking");
                  }
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Has three branches chosen by whether RB and LB are both held. Normal bindings apply unless
      /// both are held; with both held, debug mode picks the debug shortcuts, and otherwise the
      /// in-game menu picks the debug-mode unlock counter.
      /// </summary>
      private GameAction FindActionForButton(GamepadEvent evnt, bool down)
      {
         if (!GamepadManager.Instance.IsButtonPressed(GamepadButton.RB)
             || !GamepadManager.Instance.IsButtonPressed(GamepadButton.LB))
         {
            if (!down)
            {
               if (BUTTON_ACTIVATE.IsTriggeredFor(evnt))
               {
                  _activatePressed = false;
               }
            }

            if (down)
            {
               // The same activate handling as the keyboard: an immediate short action plus the
               // hold flag for long-press timing.
               if (BUTTON_ACTIVATE.IsTriggeredFor(evnt))
               {
                  _activatePressed = true;
                  return GameAction.ActivateObjectAction;
               }
               if (BUTTON_NEXT.IsTriggeredFor(evnt))
               {
                  return GameAction.NextObject1Action;
               }
               if (BUTTON_PREVIOUS.IsTriggeredFor(evnt))
               {
                  return GameAction.PreviousObject1Action;
               }
               // Inventory and menu buttons only set the UI request and return null, unlike the
               // keyboard, which returns DummyAction.
               if (BUTTON_INVENTORY.IsTriggeredFor(evnt))
               {
                  _actionUiToDispatch = GameActionUI.INVENTORY;
               }
               if (BUTTON_MENU.IsTriggeredFor(evnt))
               {
                  _actionUiToDispatch = GameActionUI.INGAME_MENU;
               }
            }
         }
         else if (global::game.Game.Debug) // Special keys
         {
            // Debug shortcuts with RB+LB held: inside the in-game menu X saves, Y switches log
            // level, and the sticks toggle visual debug and invincibility; elsewhere the D-pad
            // changes time scale and damages or heals the hero.
            if (!evnt.AutoRepeat)
            {
               if (evnt.Pressed)
               {
                  if (GamepadManager.Instance.IsButtonPressed(GamepadButton.RB)
                      && GamepadManager.Instance.IsButtonPressed(GamepadButton.LB))
                  {
                     Logger.Info("Debug Actions : Pressed L+R");
                     if (UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(InGameMenu))) // Save is not possible while game is running
                     {
                        Logger.Info("Debug Actions : Ingame menu");

                        if (evnt.Button == GamepadButton.X)
                        {
                           Logger.Info("Debug Actions : Pressed X");
                           PersistenceManager.Instance.ManualSave();
                           UiComponent.Instance.ShowToast("Game Saved ...");
                        }
                        else if (evnt.Button == GamepadButton.Y)
                        {
                           Logger.Info("Debug Actions : Pressed Y");
                           // Switches between the two log levels the code knows, DEBUG and INFO,
                           // and shows the new one in a toast.
                           if (LogManager.IsDebug)
                           {
                              LogManager.SetToInfo();
                           }
                           else
                           {
                              LogManager.SetToDebug();
                           }

                           UiComponent.Instance.ShowToast("Log Level : " + (LogManager.IsDebug ? "DEBUG" : "INFO"));
                        }
                        else if (evnt.Button == GamepadButton.LeftStick) // Visual Debug
                        {
                           Logger.Info("Debug Actions : Pressed Left Stick");
                           VisualDebugComponent.Instance.DrawDebug = !VisualDebugComponent.Instance.DrawDebug; // monitor
                        }
                        else if (evnt.Button == GamepadButton.RightStick) // Invincible
                        {
                           Logger.Info("Debug Actions : Pressed Right Stick");
                           Hero hero = InteractivesComponent.Instance.GetHero(true);
                           hero.Invincible = !hero.Invincible;
                           UiComponent.Instance.ShowToast($"Set hero to {(InteractivesComponent.Instance.GetHero(true).Invincible ? "" : "NOT ")}invincible");
                        }
                     }
                     else
                     {
                        // Uses the same clamped index over _timeFactors as PageUp and PageDown, so
                        // keyboard and gamepad share one time scale position.
                        if (evnt.Button == GamepadButton.Up) // Time factor increase
                        {
                           Logger.Info("Debug Actions : Pressed Up");
                            
                           if (_timeFactorIndex < _timeFactors.Length - 1)
                           {
                              _timeFactorIndex += 1;
                           }

                           CommonGame.TimeFactor = _timeFactors[_timeFactorIndex];

                           UiComponent.Instance.ShowToast($"Time factor : {CommonGame.TimeFactor}");
                        }
                        else if (evnt.Button == GamepadButton.Down) // Time factor decrease
                        {
                           Logger.Info("Debug Actions : Pressed Down");

                           if (_timeFactorIndex > 0)
                           {
                              _timeFactorIndex -= 1;
                           }

                           CommonGame.TimeFactor = _timeFactors[_timeFactorIndex];
                           UiComponent.Instance.ShowToast($"Time factor : {CommonGame.TimeFactor}");
                        }
                        else if (evnt.Button == GamepadButton.Left) // Damage
                        {
                           Logger.Info("Debug Actions : Pressed Left");

                           Hero hero = InteractivesComponent.Instance.GetHero(true);
                           hero.ChangeLife(hero, -5);

                           _ = new BloodSpill(hero, hero.CurrentOrientation.GetOpposedOrientation());
                           hero.ActorStateMachine.TriggerChange(new HitChange(hero, 500));

                           UiComponent.Instance.ShowToast("Damaged  : 5");
                        }
                        else if (evnt.Button == GamepadButton.Right) // Heal
                        {
                           Logger.Info("Debug Actions : Pressed Right");
                           InteractivesComponent.Instance.GetHero(true).ChangeLife(InteractivesComponent.Instance.GetHero(true), 20);
                           UiComponent.Instance.ShowToast("Healed  : 20");
                        }
                     }
                     // DummyAction marks the press as used, so the debug combination queues no
                     // gameplay action.
                     return GameAction.DummyAction;
                  }
               }
            }
         }
         else if (UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(InGameMenu)) // In game menu by debug key
            && !evnt.AutoRepeat && evnt.Pressed)
         {
            // Logs only when the previous press already counted once.
            if (_debugCount == 1)
            {
               Logger.Info("Key base test ok");
            }
            // Special key to debug
            if (GamepadManager.Instance.IsButtonPressed(GamepadButton.RB)
                && GamepadManager.Instance.IsButtonPressed(GamepadButton.LB)
                && GamepadManager.Instance.IsButtonPressed(GamepadButton.B)
                && GamepadManager.Instance.IsButtonPressed(GamepadButton.Y)
                && GamepadManager.Instance.IsButtonPressed(GamepadButton.X))
            {
               // Every press made while all five buttons are held counts once. Example: presses 1
               // to 9 only count; the 10th turns debug on, the 11th turns it off, the 12th on
               // again.
               _debugCount++;
               if (_debugCount == 1)
               {
                  Logger.Info("Key advanced test ok");
               }
               if (_debugCount >= 10)
               {
                  if (_debugCount % 2 == 0)
                  {
                     global::game.Game.Debug = true;
                     Logger.Info("Enabling Debug");
                     UiComponent.Instance.ShowToast("Debug Enabled");
                  }
                  else
                  {
                     global::game.Game.Debug = false;
                     Logger.Info("Disabling Debug");
                     UiComponent.Instance.ShowToast("Debug Disabled");
                  }
               }
            }
            else
            {
               // Any qualifying press without the full hold restarts the count from zero.
               _debugCount = 0;
            }
         }
         return null;
      }

      /// <summary>
      /// Fills keyboard bindings from settings. Each value is a comma list of up to three numeric
      /// key codes, cast straight to Keys; more than three codes are ignored. Example: "87,38" sets
      /// Keycode1 to (Keys)87 and Keycode2 to (Keys)38 and leaves Keycode3 and KeycodeHardcoded
      /// unchanged.
      /// </summary>
      public void LoadKeySettings()
      {
         // Bind keys
         Logger.Debug("Binding keys to input manager");
         foreach (SettingKeyboard settingKeyboard in SettingsKeyboard.Values)
         {
            string keys;

            // If reading the value throws, the default value is tried; if that also throws, the
            // entry is skipped and its binding stays as it was.
            try
            {
               keys = settingKeyboard.Value;
            }
            catch (Exception)
            {
               Logger.Warn("Seems that binding {0} has a bad code, trying to use default", settingKeyboard.Key);

               try
               {
                  keys = settingKeyboard.DefaultValue;
               }
               catch (Exception)
               {
                  Logger.Warn("Seems that binding {0} even has a bad default code, smelly thing here", settingKeyboard.Key);
                  keys = null;
               }
            }

            if (keys != null)
            {
               // An empty string splits into one empty part; int.Parse then fails on it, and only
               // a warning is logged for slot 0.
               string[] key1234 = keys.Split(',');
               if (key1234.Length > 0)
               {
                  try
                  {
                     // Each slot is parsed in its own try, so one bad code leaves only that slot
                     // unchanged while the others still bind.
                     settingKeyboard.InputKey.Keycode1 = (Keys)int.Parse(key1234[0]);

                     Logger.Debug("-Binding key {0} to code {1}", settingKeyboard.InputKey, settingKeyboard.InputKey.Keycode1);
                  }
                  catch (Exception)
                  {
                     Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad key code : {2}", 0, settingKeyboard.Key, key1234[0]);
                  }
               }
               if (key1234.Length > 1)
               {
                  try
                  {
                     settingKeyboard.InputKey.Keycode2 = (Keys)int.Parse(key1234[1]);

                     Logger.Debug("-Binding key {0} to code {1}", settingKeyboard.InputKey, settingKeyboard.InputKey.Keycode2);
                  }
                  catch (Exception)
                  {
                     Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad key code : {2}", 1, settingKeyboard.Key, key1234[1]);
                  }
               }
               if (key1234.Length > 2)
               {
                  try
                  {
                     settingKeyboard.InputKey.Keycode3 = (Keys)int.Parse(key1234[2]);

                     Logger.Debug("-Binding key {0} to code {1}", settingKeyboard.InputKey, settingKeyboard.InputKey.Keycode3);
                  }
                  catch (Exception)
                  {
                     Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad key code : {2}", 2, settingKeyboard.Key, key1234[2]);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Fills gamepad bindings from settings. Each value is a comma list of up to three button
      /// names, parsed through EnumUtil.ParseEnum. There is no default-value fallback: a failure
      /// while reading the entry skips it whole, and a bad name skips only its slot.
      /// </summary>
      public void LoadButtonSettings()
      {
         // Bind Buttons
         Logger.Debug("Binding buttons to input manager :");
         foreach (SettingGamepad settingGamepad in SettingsGamepad.Values)
         {

            try
            {
               Button inputButton = settingGamepad.InputButton;
               // Settings without an InputButton are passed over without a warning.
               if (inputButton != null)
               {
                  // A null Value throws here, which the outer catch turns into a warning for this
                  // entry.
                  string[] buttons = settingGamepad.Value.Split(',');
                  if (buttons.Length > 0)
                  {
                     try
                     {
                        inputButton.Button1 = EnumUtil.ParseEnum<GamepadButton>(buttons[0], true);

                        Logger.Debug("-Binding #{0} for key {1} to button {2}", 1, settingGamepad.Key, inputButton.Button1);
                     }
                     catch (Exception)
                     {
                        Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad button code : {2}", 0, settingGamepad.Key, buttons[0]);
                     }
                  }
                  if (buttons.Length > 1)
                  {
                     try
                     {
                        inputButton.Button2 = EnumUtil.ParseEnum<GamepadButton>(buttons[1], true);

                        Logger.Debug("-Binding #{0} for key {1} to button {2}", 2, settingGamepad.Key, inputButton.Button2);
                     }
                     catch (Exception)
                     {
                        Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad button code : {2}", 1, settingGamepad.Key, buttons[1]);
                     }
                  }
                  if (buttons.Length > 2)
                  {
                     try
                     {
                        inputButton.Button3 = EnumUtil.ParseEnum<GamepadButton>(buttons[2], true);

                        Logger.Debug("-Binding #{0} for key {1} to button {2}", 3, settingGamepad.Key, inputButton.Button3);
                     }
                     catch (Exception)
                     {
                        Logger.Warn("Seems that binding #{0} for key [{1}] evnt has a bad button code : {2}", 2, settingGamepad.Key, buttons[2]);
                     }
                  }
               }
            }
            catch (Exception)
            {
               Logger.Warn("Seems that binding {0} is wrong", settingGamepad.Key);
            }
         }
      }

      /// <summary>
      /// Closes the general gate for freezeTime milliseconds, counted down by Update. Zero or a
      /// negative value leaves _inputable as it is but still overwrites the countdown. The default
      /// is 100 ms.
      /// </summary>
      public void FreezeInput(int freezeTime = 100)
      {
         _timeBeforeInputable = freezeTime;
         if (freezeTime > 0)
         {
            _inputable = false;
         }
      }

      /// <summary>
      /// Call with true when a dialog starts and false when it ends; the gate reopens
      /// UiComponent.InputBlockTime ms after the false call, through Update's countdown.
      /// </summary>
      public void FreezeInputForDialog(bool freeze = true)
      {
         if (freeze)
         {
            // Closes the dialog gate at once, so the next Update stops delivering actions.
            _dialogInputable = !freeze; // immediate
            // With the countdown at int.MaxValue, Update's subtraction does not reach zero in
            // practice, so the gate stays shut until a false call replaces it.
            _timeBeforeDialogInputable = int.MaxValue;
         }
         else
         {
            // Leaves _dialogInputable false and only starts the countdown to reopening.
            _timeBeforeDialogInputable = UiComponent.InputBlockTime;
         }
         
      }

      /// <summary>
      /// The getter reports whether both gates are open, but the setter writes only the general
      /// gate, so setting true while a dialog freeze is active still reads false.
      /// </summary>
      public bool Inputable
      {
         get => _inputable && _dialogInputable;
         set
         {
            if (_inputable != value)
            {
               _inputable = value;
            }
         }
      }
   
      /// <summary>
      /// The setter ignores null, so a callback that finds no action never erases one already
      /// pending; ResetActionToDispatch is the public way to clear it.
      /// </summary>
      public GameAction ActionToDispatch
      {
         get => _actionToDispatch;
         set
         {
            if (value != null)
            {
               _actionToDispatch = value;
            }
         }
      }

      /// <summary>
      /// Read-only view of the pending UI request; it is NULL between requests and after Update
      /// processes one.
      /// </summary>
      public GameActionUI ActionUiToDispatch => _actionUiToDispatch;

      public void ResetActionToDispatch()
      {
         _actionToDispatch = null;
      }

      /// <summary>
      /// Lets the owner decide whether UI requests open the inventory or menu; when false, the
      /// requests are silently discarded by Update.
      /// </summary>
      public bool HandleActionUi
      {
         get => _handleActionUi;
         set => _handleActionUi = value;
      }

      protected override void OnEnabledChanged(object sender, EventArgs args)
      {
         base.OnEnabledChanged(sender, args);
      }

      /// <summary>
      /// Reflects the state polled at the start of the last Update, not the live key state.
      /// </summary>
      public bool IsRunPressed => _isRunPressed;

        /// <summary>
        /// Listeners are called in the order added; null and a listener already present are
        /// ignored.
        /// </summary>
        public void AddRegisteredListeners(IActionListener actionListenerToRegister)
      {
         if (actionListenerToRegister != null && !_registeredListeners.Contains(actionListenerToRegister))
         {
             _registeredListeners.Add(actionListenerToRegister);
         }
      }

      /// <summary>
      /// Removing a listener that is not registered has no effect.
      /// </summary>
      public void RemoveRegisteredListeners(IActionListener actionListenerToRemove)
      {
         _registeredListeners.Remove(actionListenerToRemove);
      }
   }
}
