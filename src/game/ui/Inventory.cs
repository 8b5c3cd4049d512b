/*
 * Implements the inventory screen: a UiItem owning a suitcase background, an item grid, a detail
 * panel, three category tabs, a pop-up action menu, an exit button, a lifebar and a gamepad
 * legend. Four focus flags (tabs, items, menu, look) are switched by the FocusOn methods and
 * decide how the keyboard, mouse-wheel and gamepad handlers route input. ValidateItem builds an
 * item's action menu through PrepareMenu, SelectNextButton moves its highlight, and LookItem opens
 * a picture dialog or fills the detail panel. Display lays out, picks a tab, restores the last
 * selection and enables input; Update repositions children each frame from the parent size and
 * focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.font;
using game.input;
using game.item;
using game.item.action;
using game.logger;
using game.ninepatch;
using game.persistence;
using game.sound;
using game.text;
using game.timer;
using game.texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    /// <summary>
    /// Each FocusOn method sets one of the four focus flags and clears the other three, so after
    /// any of them exactly one is true. Before the first Display all four are false, and the input
    /// handlers then ignore everything except the global close and tab-switch inputs.
    /// </summary>
    public class Inventory: UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Inventory));

        private static readonly int DEFAULT_Z = 1;

        private static readonly int TAB_HEIGHT = 23;
        private static readonly int TAB_WIDTH = 30;
        private static readonly int TAB_SPACE = 1;
        private static readonly int TAB_OFFSET = 8;
        /// <summary>
        /// Update places the tabs at the container's Y plus its height minus this value, so the
        /// tabs and the content panel share a 3-pixel strip.
        /// </summary>
        private static readonly int CONTENT_TAB_OVERLAP = 3;

        private static readonly int CONTENT_HEIGHT = 166;
        private static readonly int CONTENT_WIDTH = 300;

        private static readonly int ITEMS_WIDTH = CONTENT_WIDTH;
        private static readonly int ITEMS_HEIGHT = CONTENT_HEIGHT;

        private static readonly int DETAILS_WIDTH = CONTENT_WIDTH - 14;
        /// <summary>
        /// With CONTENT_HEIGHT 166, the detail panel is 83 high and 286 wide (300 minus 14).
        /// </summary>
        private static readonly int DETAILS_HEIGHT = (ITEMS_HEIGHT / 2);

        private static readonly int LEGEND_HEIGHT = 12;

        /// <summary>
        /// 23 - 3 + 166 + 12 = 198. This is only the size passed to the base constructor, because
        /// Update replaces Width and Height with the parent's size.
        /// </summary>
        private static readonly int TOTAL_HEIGHT = TAB_HEIGHT - CONTENT_TAB_OVERLAP + CONTENT_HEIGHT + LEGEND_HEIGHT;

        private readonly List<InventoryTab> _tabs;
        /// <summary>
        /// Keyed by USE, HEALTH and MISC only. The use tab also lists EQUIP items, but EQUIP is not
        /// a key here, so FindItem maps EQUIP to USE before the lookup.
        /// </summary>
        private readonly Dictionary<ItemType, InventoryTab> _tabsMap;
        /// <summary>
        /// Null until the first SelectTab. Display selects the use tab only when this is still
        /// null, so later openings keep the tab that was last chosen.
        /// </summary>
        private InventoryTab _tabSelected;
        private readonly InventoryItemTab _tabUse;
        private readonly InventoryItemTab _tabHealth;
        private readonly InventoryItemTab _tabMisc;
        private readonly Image _tabL;
        private readonly Image _tabR;
        /// <summary>
        /// _selectedItem is the grid item that SelectItem last set. _validatedItem is the item
        /// whose action menu is open, or null when no menu is open. _selectedButton is the
        /// highlighted menu button, or null when none is highlighted.
        /// </summary>
        private InventoryItemItem _selectedItem;
        private InventoryItemItem _validatedItem;
        private TextButton _selectedButton;
        private readonly Image _suitcaseBackground;
        private readonly Ninepatch _inventoryContainer;
        private readonly InventoryItemContent _itemInventoryContent;
        private readonly InventoryItemDetail _itemInventoryDetail;
        private readonly Ninepatch _buttonsContainer;
        private readonly Lifebar _lifebar;
        private readonly ImageButton _exitButton;
        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;
        /// <summary>
        /// Input dispatch reads these flags in a fixed order: tab, then items, then menu, then
        /// look.
        /// </summary>
        private bool _focusIsOnTab;
        private bool _focusIsOnItems;
        private bool _focusIsOnMenu;
        private bool _focusIsOnLook;
        private readonly ulong _timeInput = 100;
        /// <summary>
        /// Set to GameTimer.TotalMilliseconds each time Display runs.
        /// </summary>
        private ulong _timeDisplayed;
        /// <summary>
        /// _displayCallback runs at the end of Display. _closeCallback, when set, replaces the
        /// default HideCurrentComponent call in the exit button's callback.
        /// </summary>
        private Action _displayCallback;
        private Action _closeCallback;

        public Inventory() : base("inventory", 0, 0,
            DEFAULT_Z, CONTENT_WIDTH, TOTAL_HEIGHT)
        {
            // The screen and most of its parts start hidden. Display makes the background,
            // container and tabs visible, and Update sets the visibility of the detail panel and
            // the menu container on each frame.
            Visible = false;
            _suitcaseBackground = new Image("suitcase-background",
                TextureManager.Instance.GetTexture("ui_inventory2_briefcase"),
                0, 0, 0);
            _suitcaseBackground.Visible = false;
            AddChildComponent(_suitcaseBackground);
            _inventoryContainer = new Ninepatch("inventory-container",
                NinepatchManager.Instance.GetNinepatchData("ui_inventory2_content"),
                0, 0, 0, CONTENT_WIDTH, CONTENT_HEIGHT);
            _inventoryContainer.Visible = false;
            AddChildComponent(_inventoryContainer);
            _itemInventoryContent = new InventoryItemContent(this,0, 0,
                DEFAULT_Z, ITEMS_WIDTH, ITEMS_HEIGHT);
            _itemInventoryContent.Visible = false;
            AddChildComponent(_itemInventoryContent);
            _itemInventoryDetail = new InventoryItemDetail(this,0, 0,
                DEFAULT_Z, DETAILS_WIDTH, DETAILS_HEIGHT);
            AddChildComponent(_itemInventoryDetail);
            _tabs = new List<InventoryTab>(3);
            _tabsMap = new Dictionary<ItemType, InventoryTab>(3);
            _tabUse = new InventoryItemTab(this, new List<ItemType> { ItemType.EQUIP, ItemType.USE },
                TextureManager.Instance.GetTexture("ui_inventory2_tab_use_on"),
                TextureManager.Instance.GetTexture("ui_inventory2_tab_use_off"),
                TextureManager.Instance.GetTexture("ui_inventory2_tab_use_hover"),
                0, 0, DEFAULT_Z);
            _tabs.Add(_tabUse);
            _tabsMap[ItemType.USE] = _tabUse;
            AddChildComponent(_tabUse);
            _tabUse.Visible = false;
            _tabHealth = new InventoryItemTab(this, new List<ItemType> { ItemType.HEALTH },
                TextureManager.Instance.GetTexture("ui_inventory2_tab_health_on"),
                TextureManager.Instance.GetTexture("ui_inventory2_tab_health_off"),
                TextureManager.Instance.GetTexture("ui_inventory2_tab_health_hover"),
                0, 0, DEFAULT_Z);
            _tabs.Add(_tabHealth);
            _tabsMap[ItemType.HEALTH] = _tabHealth;
            AddChildComponent(_tabHealth);
            _tabHealth.Visible = false;
            _tabMisc = new InventoryItemTab(this, new List<ItemType> { ItemType.MISC },
                TextureManager.Instance.GetTexture("ui_inventory2_tab_misc_on"),
                TextureManager.Instance.GetTexture("ui_inventory2_tab_misc_off"),
                TextureManager.Instance.GetTexture("ui_inventory2_tab_misc_hover"),
                0, 0, DEFAULT_Z);
            _tabs.Add(_tabMisc);
            _tabsMap[ItemType.MISC] = _tabMisc;
            AddChildComponent(_tabMisc);
            _tabMisc.Visible = false;
            // Picks the texture for the previous-tab shoulder button: Switch first, then
            // PlayStation, otherwise the Xbox texture set on this line. The platform is checked
            // only once, here in the constructor.
            string tab_texture_name = "ui_gamepad_button_xboxone_lb";
            if (GamepadManager.Instance.IsSwitch)
            {
                tab_texture_name = "ui_gamepad_button_switch_l";
            }
            else if (GamepadManager.Instance.IsPS)
            {
                tab_texture_name = "ui_gamepad_button_ps4_l1";
            }
            _tabL = new Image("tabl",
                TextureManager.Instance.GetTexture(tab_texture_name),
                0, 0, 0);
            AddChildComponent(_tabL);
            _tabL.Visible = false;
            tab_texture_name = "ui_gamepad_button_xboxone_rb";
            if (GamepadManager.Instance.IsSwitch)
            {
                tab_texture_name = "ui_gamepad_button_switch_r";
            }
            else if (GamepadManager.Instance.IsPS)
            {
                tab_texture_name = "ui_gamepad_button_ps4_r1";
            }
            _tabR = new Image("tabr",
                TextureManager.Instance.GetTexture(tab_texture_name),
                0, 0, 0);
            AddChildComponent(_tabR);
            _tabR.Visible = false;
            _buttonsContainer = new Ninepatch("buttons-container",
                NinepatchManager.Instance.GetNinepatchData("ui_inventory2_menu"),
                0, 0, 0, 10, 10);
            _buttonsContainer.Visible = false;
            AddChildComponent(_buttonsContainer);
            Texture exitTexture = TextureManager.Instance.GetTexture("ui_inventory2_ico_exit");
            _exitButton = new ImageButton("inventory-exit-button", exitTexture, Color.White, Color.Gray, Color.Gray,
                CONTENT_WIDTH - exitTexture.Width,
                Y + Height - exitTexture.Height,
                DEFAULT_Z);
            // Every close path (inventory key or button, menu button, Escape, UI back) goes
            // through _exitButton.OnUse, so they all share this choice between the custom close
            // callback and hiding the current UI component.
            _exitButton.Callback = () => {
                if(_closeCallback != null) {
                    _closeCallback();
                } else {
                    UiComponent.Instance.HideCurrentComponent();
                }
            };
            AddChildComponent(_exitButton);
            _lifebar = new Lifebar(80);
            AddChildComponent(_lifebar);
            BitmapFontData font = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName),
                0, 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", font,
                " : " + TextManager.Instance.GetText("button.select"),
                0, 0, 0);
            _gamepadTextOk.ColorSet(Color.White);
            _gamepadTextOk.SetShadow(TransparentDark, 1, 0);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName),
                0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", font,
                TextManager.Instance.GetText("button.back") + " : ",
                0, 0, 0);
            _gamepadTextCancel.ColorSet(Color.White);
            _gamepadTextCancel.SetShadow(TransparentDark, 1, 0);
            AddChildComponent(_gamepadTextCancel);
            // Legend visibility depends on whether a gamepad was present when the constructor ran;
            // Display rechecks HasGamepad only for the shoulder-button icons.
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;
                _gamepadButtonCancel.Visible = true;
                _gamepadTextCancel.Visible = true;
            }
            else
            {
                _gamepadButtonOk.Visible = false;
                _gamepadTextOk.Visible = false;
                _gamepadButtonCancel.Visible = false;
                _gamepadTextCancel.Visible = false;
            }

            KeyListener = new KeyAdapter {
                KeyPressedAction = (KeyEvent e) => {
                    // Auto-repeated presses and any press with Shift, Alt or Ctrl held are
                    // dropped. The inventory key and the PageUp, PageDown and Tab keys are tested
                    // before any focus branch, so they work whatever the focus is.
                    if(e.AutoRepeat) return;
                    Logger.Debug("receiving key : {0}", e);
                    if(e.ShiftDown || e.AltDown || e.CtrlDown) return;
                    if(InputComponent.KEY_INVENTORY.IsTriggeredFor(e)) {
                        _exitButton.OnUse();
                    } else if(e.Key == Keys.PageUp) {
                        // Switching tab also moves focus to the items and resets the grid to its
                        // first item. FocusOnItems closes any open action menu along the way.
                        SelectNextTab(-1);
                        FocusOnItems();
                        _itemInventoryContent.ResetItemIndex(0);
                    } else if(e.Key == Keys.PageDown || e.Key == Keys.Tab) {
                        SelectNextTab(1);
                        FocusOnItems();
                        _itemInventoryContent.ResetItemIndex(0);
                    } else if(_focusIsOnTab) {
                        if(InputComponent.KEY_LEFT.IsTriggeredFor(e)) {
                            SelectNextTab(-1);
                        } else if(InputComponent.KEY_RIGHT.IsTriggeredFor(e)) {
                            SelectNextTab(1);
                        } else if(!InputComponent.KEY_UP.IsTriggeredFor(e)) {
                            if(InputComponent.KEY_DOWN.IsTriggeredFor(e) ||
                                e.Key == Keys.Enter ||
                                InputComponent.KEY_INTERACT.IsTriggeredFor(e)) {
                                FocusOnItems();
                                _itemInventoryContent.ResetItemIndex(0);
                            } else if(e.Key == Keys.Escape) {
                                _exitButton.OnUse();
                            }
                        }
                    } else if(_focusIsOnItems) {
                        if(InputComponent.KEY_LEFT.IsTriggeredFor(e)) {
                            _itemInventoryContent.PreviousItem();
                        } else if(InputComponent.KEY_RIGHT.IsTriggeredFor(e)) {
                            _itemInventoryContent.NextItem();
                        } else if(InputComponent.KEY_UP.IsTriggeredFor(e)) {
                            // The keyboard passes true to PreviousItemLine here, while the gamepad
                            // handler and the mouse wheel pass false.
                            _itemInventoryContent.PreviousItemLine(true);
                        } else if(InputComponent.KEY_DOWN.IsTriggeredFor(e)) {
                            _itemInventoryContent.NextItemLine();
                        } else if(e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e)) {
                            // Opens the action menu for the current item and highlights its first
                            // button, so Enter can be pressed again right away to run it.
                            ValidateItem(_selectedItem, true);
                        } else if(e.Key == Keys.Escape) {
                            _exitButton.OnUse();
                        } else if(Game.Debug) {
                            int change = 0;
                            if(e.Key == Keys.Home) {
                                change = -1;
                            } else if(e.Key == Keys.End) {
                                change = 1;
                            }
                            if(change != 0 && _selectedItem != null) {
                                PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(
                                    _selectedItem.Item, change);
                                _selectedItem.UpdateText();
                            }
                        }
                    } else if(_focusIsOnMenu) {
                        // ValidateItem(null, false) closes the menu and calls OnExit on the
                        // highlighted button before the selection moves to the neighbouring item.
                        if(InputComponent.KEY_LEFT.IsTriggeredFor(e)) {
                            ValidateItem(null, false);
                            FocusOnItems();
                            _itemInventoryContent.PreviousItem();
                        } else if(InputComponent.KEY_RIGHT.IsTriggeredFor(e)) {
                            ValidateItem(null, false);
                            FocusOnItems();
                            _itemInventoryContent.NextItem();
                        } else if(InputComponent.KEY_UP.IsTriggeredFor(e)) {
                            SelectNextButton(-1);
                        } else if(InputComponent.KEY_DOWN.IsTriggeredFor(e)) {
                            SelectNextButton(1);
                        } else if(e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e)) {
                            // Runs the highlighted button's callback. A keyboard-opened menu
                            // always has a highlighted button, because ValidateItem was called
                            // with autoselectButton true.
                            _selectedButton.OnUse();
                        } else if(e.Key == Keys.Escape) {
                            ValidateItem(null, false);
                        }
                    } else if(_focusIsOnLook) {
                        // After moving, _selectedItem is checked: an item with a look texture ends
                        // look mode and returns focus to the grid, and any other item refills the
                        // detail panel. The gamepad handler instead calls LookItem on the new item
                        // every time.
                        if(InputComponent.KEY_LEFT.IsTriggeredFor(e)) {
                            _itemInventoryContent.PreviousItem();
                            if(_selectedItem.Item.TextureLook != null) {
                                LookItem(null);
                                FocusOnItems();
                            } else {
                                LookItem(_selectedItem);
                            }
                        } else if(InputComponent.KEY_RIGHT.IsTriggeredFor(e)) {
                            _itemInventoryContent.NextItem();
                            if(_selectedItem.Item.TextureLook != null) {
                                LookItem(null);
                                FocusOnItems();
                            } else {
                                LookItem(_selectedItem);
                            }
                        } else if(InputComponent.KEY_UP.IsTriggeredFor(e)) {
                            // Up and Down scroll the detail panel's text by one step instead of
                            // moving through the grid.
                            _itemInventoryDetail.textBitmapText.ScrollUp(1);
                        } else if(InputComponent.KEY_DOWN.IsTriggeredFor(e)) {
                            _itemInventoryDetail.textBitmapText.ScrollDown(1);
                        } else if(e.Key == Keys.Escape || e.Key == Keys.Enter ||
                            InputComponent.KEY_INTERACT.IsTriggeredFor(e)) {
                            LookItem(null);
                            FocusOnItems();
                        }
                    }
                }
            };
            MouseListener = new MouseAdapter {
                MouseScrolledAction = (MouseEvent evt) => {
                    // A wheel event first closes any open action menu. A positive vertical
                    // difference moves the grid up one line and a negative one moves it down one
                    // line.
                    if(evt.ScrollEvent && evt.ScrollVDiff != 0) {
                        if(_focusIsOnMenu) {
                            FocusOnItems();
                        }
                        if(evt.ScrollVDiff > 0) {
                            _itemInventoryContent.PreviousItemLine(false);
                        } else if(evt.ScrollVDiff < 0) {
                            _itemInventoryContent.NextItemLine();
                        }
                   }
                }
            };
            GamepadListener = new GamepadAdapter {
                ButtonPressedAction = (GamepadEvent gamepadEvent) => {
                    // Unlike the keyboard handler, this one has no modifier check. Both the
                    // inventory button and the game's menu button close the screen.
                    if(gamepadEvent.AutoRepeat) return;
                    Logger.Debug("receiving button : {0}",gamepadEvent);
                    if(InputComponent.BUTTON_INVENTORY.IsTriggeredFor(gamepadEvent) ||
                        InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent)) {
                        _exitButton.OnUse();
                    } else if(InputComponent.BUTTON_PREVIOUS.IsTriggeredFor(gamepadEvent)) {
                        // In debug builds, holding X while pressing a shoulder button changes the
                        // selected item's count by -1 or +1 instead of switching tabs.
                        if(Game.Debug &&
                            GamepadManager.Instance.IsButtonPressed(GamepadButton.X) &&
                            _selectedItem != null) {
                            PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(
                                _selectedItem.Item, -1);
                            _selectedItem.UpdateText();
                        } else {
                            SelectNextTab(-1);
                            FocusOnItems();
                            _itemInventoryContent.ResetItemIndex(0);
                        }
                    } else if(InputComponent.BUTTON_NEXT.IsTriggeredFor(gamepadEvent)) {
                        if(Game.Debug &&
                            GamepadManager.Instance.IsButtonPressed(GamepadButton.X) &&
                            _selectedItem != null) {
                            PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(
                                _selectedItem.Item, 1);
                            _selectedItem.UpdateText();
                        } else {
                            SelectNextTab(1);
                            FocusOnItems();
                            _itemInventoryContent.ResetItemIndex(0);
                        }
                    } else if(_focusIsOnTab) {
                        if(InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent)) {
                            SelectNextTab(-1);
                        } else if(InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent)) {
                            SelectNextTab(1);
                        } else if(!InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent)) {
                            if(InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent) ||
                                InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent)) {
                                FocusOnItems();
                                _itemInventoryContent.ResetItemIndex(0);
                            } else if(InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent)) {
                                _exitButton.OnUse();
                            }
                        }
                    } else if(_focusIsOnItems) {
                        if(InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryContent.PreviousItem();
                        } else if(InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent)) {
                           _itemInventoryContent.NextItem();
                        } else if(InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryContent.PreviousItemLine(false);
                        } else if(InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryContent.NextItemLine();
                        } else if(InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent)) {
                            ValidateItem(_selectedItem, true);
                        } else if(InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent)) {
                            _exitButton.OnUse();
                        } 
                    } else if(_focusIsOnMenu) {
                        if(InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent)) {
                            ValidateItem(null, false);
                            FocusOnItems();
                            _itemInventoryContent.PreviousItem();
                        } else if(InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent)) {
                            ValidateItem(null, false);
                            FocusOnItems();
                            _itemInventoryContent.NextItem();
                        } else if(InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent)) {
                            SelectNextButton(-1);
                        } else if(InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent)) {
                            SelectNextButton(1);
                        } else if(InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent)) {
                            // A menu opened by mouse gets no highlighted button, because
                            // ValidateItem was called with autoselectButton false, so this path
                            // expects a menu opened from input that set one.
                            _selectedButton.OnUse();
                        } else if(InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent)) {
                            ValidateItem(null, false);
                        }
                    } else if(_focusIsOnLook) {
                        if(InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryContent.PreviousItem();
                            LookItem(_selectedItem);
                        } else if(InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryContent.NextItem();
                            LookItem(_selectedItem);
                        } else if(InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryDetail.textBitmapText.ScrollUp(1);
                        } else if(InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent)) {
                            _itemInventoryDetail.textBitmapText.ScrollDown(1);
                        } else if(InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) ||
                            InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent)) {
                            LookItem(null);
                            FocusOnItems();
                        }
                    }
                }
            };
        }

        public InventoryItemContent ItemInventoryContent
        {
            get => _itemInventoryContent;
        }

       public InventoryTab TabSelected
        {
            get => _tabSelected;
        }

        public Action CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }

        public Action DisplayCallback
        {
            get => _displayCallback;
            set => _displayCallback = value;
        }

       /// <summary>
       /// The order of steps matters. Update(0) sizes the screen to its parent before anything is
       /// shown. Tab selection comes before base.Display. The grid is rebuilt before FindItem
       /// searches it. Inputable is set only after focus has moved to the items.
       /// </summary>
       public override void Display()
        {
            Update(0);
            _tabUse.Visible = true;
            _tabHealth.Visible = true;
            _tabMisc.Visible = true;
            // The shoulder icons are shown only when a gamepad is present. Without one they keep
            // the hidden state set in the constructor.
            if(GamepadManager.Instance.HasGamepad) {
                _tabL.Visible = true;
                _tabR.Visible = true;
            }
            if(_tabSelected == null) {
                SelectTab(_tabUse);
            }
            _inventoryContainer.Visible = true;
            _suitcaseBackground.Visible = true;
            base.Display();
            _itemInventoryContent.ResetPage();
            _itemInventoryContent.DisplayItems();
            // A selection left over from the last opening is restored by the item it wraps, which
            // switches to that item's tab. Otherwise the grid starts at its first item.
            if(_selectedItem != null) {
                FindItem(_selectedItem.Item);
            } else {
                _itemInventoryContent.ResetItemIndex(0);
            }
            FocusOnItems();
            _lifebar.InstantLifebar();
            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;
            if(_displayCallback != null) {
                _displayCallback();
            }
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Width was just set to the parent's width, so X works out to 0, and Y to 0 as well.
            // All children are then placed relative to the parent's full area.
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = (ParentItem.Width - Width) / 2;
            Y = (ParentItem.Height - Height) / 2;
            _suitcaseBackground.X = (Width - _suitcaseBackground.Width) / 2;
            _suitcaseBackground.Y = (Height - _suitcaseBackground.Height) / 2;
            // The container is centred horizontally and moved 2 pixels in the negative X
            // direction. Its Y is centred after adding 8 to the height, which shifts it by 4: with
            // Height 360 and container height 166, Y is (8 + 360 - 166) / 2 = 101 rather than 97.
            _inventoryContainer.X = -2 + (Width - _inventoryContainer.Width) / 2;
            _inventoryContainer.Y = (8 + Height - _inventoryContainer.Height) / 2;
            _itemInventoryContent.X = _inventoryContainer.X;
            _itemInventoryContent.Y = _inventoryContainer.Y;
            // The detail panel is moved only while look focus is set. It sits 8 pixels in and 2
            // pixels down from the container's origin. When IsSecondRow is true it is offset
            // further by the container content height minus its own height, plus 6.
            if(_focusIsOnLook) {
                _itemInventoryDetail.X = _inventoryContainer.X + 8;
                _itemInventoryDetail.Y = (_inventoryContainer.Y + 2) +
                    (_itemInventoryContent.IsSecondRow ? 
                        (_inventoryContainer.ContentItem.Height - _itemInventoryDetail.Height + 6) 
                        : 0);
            }
            // This overrides the Visible = true set by SelectTab, so the panel is shown only in
            // look mode.
            _itemInventoryDetail.Visible = _focusIsOnLook;
            // The first tab starts 30 pixels in (TAB_OFFSET 8 plus 22). The other two follow it
            // with a 1-pixel gap, all on the same Y.
            _tabUse.X = _inventoryContainer.X + TAB_OFFSET + 22;
            _tabUse.Y = _inventoryContainer.Y
                + _inventoryContainer.Height - CONTENT_TAB_OVERLAP;
            // Hover is reset on every frame from the tab-focus flag for all three tabs, which
            // replaces the per-tab hover that SelectTab sets.
            _tabUse.SetHover(_focusIsOnTab);
            _tabHealth.X = _tabUse.X + _tabUse.Width + TAB_SPACE;
            _tabHealth.Y = _tabUse.Y;
            _tabHealth.SetHover(_focusIsOnTab);
            _tabMisc.X = _tabHealth.X + _tabHealth.Width + TAB_SPACE;
            _tabMisc.Y = _tabHealth.Y;
            _tabMisc.SetHover(_focusIsOnTab);
            // The shoulder-button icons sit 4 pixels outside the first and last tabs and are
            // offset 4 pixels on Y from them.
            _tabL.X = _tabUse.X - _tabL.Width - 4;
            _tabL.Y = _tabUse.Y + 4;
            _tabR.X = _tabMisc.X + _tabMisc.Width + 4;
            _tabR.Y = _tabL.Y;
            // This reads _selectedItem, so it must be non-null whenever menu focus is set. In the
            // last column the menu is placed on the item's near side at its full width; otherwise
            // it starts at the item's far edge, overlapping it by 2 pixels.
            if(_focusIsOnMenu) {
                if(_selectedItem.lastColumn) {
                    _buttonsContainer.X = _inventoryContainer.X + _selectedItem.X - _buttonsContainer.Width;
                } else {
                    _buttonsContainer.X = _inventoryContainer.X + _selectedItem.X + _selectedItem.Width - 2;
                }
                if(_selectedItem.lastRow) {
                    _buttonsContainer.Y = _inventoryContainer.Y + _selectedItem.Y;
                } else {
                    // Outside the last row the menu is moved by its extra height plus 1. For
                    // example, with a 61-high menu and a 30-high item the menu's Y is the item's Y
                    // minus 32.
                    _buttonsContainer.Y = _inventoryContainer.Y + _selectedItem.Y - (_buttonsContainer.Height - _selectedItem.Height) - 1;
                }
            }
            _buttonsContainer.Visible = _focusIsOnMenu;
            // The exit button sits in the suitcase's far corner, 2 pixels further along Y. The
            // lifebar sits 6 pixels before it on X and 7 pixels before it on Y.
            _exitButton.X = _suitcaseBackground.X + _suitcaseBackground.Width - _exitButton.Width;
            _exitButton.Y = _suitcaseBackground.Y + _suitcaseBackground.Height - _exitButton.Height + 2;
            _lifebar.X = _exitButton.X - _lifebar.Width - 6;
            _lifebar.Y = _exitButton.Y - 7;

            // Bottom
            int textureY = _inventoryContainer.Y - _gamepadButtonOk.Height - 22;
            _gamepadButtonOk.X = _inventoryContainer.X;
            _gamepadButtonOk.Y = textureY;
            _gamepadTextOk.X = _gamepadButtonOk.X + _gamepadButtonOk.Width;
            // The text is centred on its icon: with a 16-high icon and an 8-high label it sits 4
            // pixels in. The cancel label reuses this Y because both labels use the same font.
            _gamepadTextOk.Y = textureY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
            _gamepadButtonCancel.X = _inventoryContainer.X + _inventoryContainer.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = textureY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;
            // Children are positioned first so the base update works with this frame's layout.
            base.Update(elapsedMilliseconds);
        }

        public override void Hide()
        {
            // Input is disabled before hiding. Focus and _selectedItem are kept, so the next
            // Display can restore the same item.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            base.Hide();
        }

        public void FocusOnTab()
        {
            Logger.Debug("Focus on Tabs");
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));
            _focusIsOnItems = false;
            _focusIsOnMenu = false;
            _focusIsOnTab = true;
            _focusIsOnLook = false;
            // Leaving the grid for the tabs clears the selected item, the validated item and the
            // highlighted button through SelectItem(null).
            SelectItem(null);
        }

        public void FocusOnItems()
        {
            Logger.Debug("Focus on Items");
            // The items flag is set before ValidateItem runs, so ValidateItem's own call back into
            // FocusOnItems is skipped and the call only closes the menu.
            _focusIsOnItems = true;
            _focusIsOnMenu = false;
            _focusIsOnTab = false;
            _focusIsOnLook = false;
            ValidateItem(null, false);
        }

        /// <summary>
        /// Only the flags change. Showing and positioning the menu is left to ValidateItem and
        /// Update.
        /// </summary>
        public void FocusOnMenu()
        {
            Logger.Debug("Focus on Menu");
            _focusIsOnItems = false;
            _focusIsOnMenu = true;
            _focusIsOnTab = false;
            _focusIsOnLook = false;
        }

        public void FocusOnLook()
        {
            Logger.Debug("Focus on Menu");
            _focusIsOnItems = false;
            _focusIsOnMenu = false;
            _focusIsOnTab = false;
            _focusIsOnLook = true;
        }

        public void SelectTab(InventoryTab selectedTab)
        {
            // Null and tabs not in _tabs are ignored. The grid index is reset before the tab
            // changes, and then each tab's on/off state and hover are set from whether it is the
            // chosen one.
            if(selectedTab != null && _tabs.Contains(selectedTab)) {
                _itemInventoryContent.ResetItemIndex();
                _tabSelected = selectedTab;
                if(selectedTab is InventoryItemTab) {
                    _itemInventoryContent.Visible = true;
                    _itemInventoryDetail.Visible = true;
                }
                foreach(InventoryTab tab in _tabs) {
                    tab.SetTabState(tab == selectedTab);
                    tab.SetHover(tab == selectedTab);
                }
            }
        }

        public void SelectNextTab(int offset)
        {
            int currentIndex = _tabs.IndexOf(_tabSelected);
            // In C# the % operator keeps the sign of the dividend, so the loop adds Count to wrap
            // negatives. From index 0 with offset -1: -1 % 3 = -1, then +3 gives 2. With no tab
            // selected IndexOf gives -1, so +1 selects index 0 and -1 gives -2, which wraps to 1.
            int nextIndex = (currentIndex + offset) % _tabs.Count;
            while(nextIndex < 0) {
                nextIndex += _tabs.Count;
            }
            SelectTab(_tabs[nextIndex]);
        }

        public void FindItem(Item item)
        {
            if(item != null) {
                ItemType itemType = item.ItemType;
                // EQUIP items are listed in the use tab, which is stored under USE. Any type that
                // is not a key in _tabsMap would make the indexer throw KeyNotFoundException.
                if(itemType == ItemType.EQUIP) {
                    itemType = ItemType.USE;
                }
                InventoryTab tab = _tabsMap[itemType];
                SelectTab(tab);
                // The tab is selected first so that the grid being searched holds that tab's
                // items. Focus then moves to the grid, which also closes any menu.
                _itemInventoryContent.FindItem(item);
                FocusOnItems();
            }
        }

        public void SelectItem(InventoryItemItem item)
        {
            // Changing the selection always drops the open menu's item and its highlighted button,
            // even when the same item is passed again.
            _selectedItem = item;
            _validatedItem = null;
            _selectedButton = null;
        }

        /// <summary>
        /// A null argument does nothing. Callers that want to leave look mode pass null and then
        /// call FocusOnItems themselves.
        /// </summary>
        public void LookItem(InventoryItemItem item)
        {
            if(item != null) {
                if(item.Item.TextureLook != null) {
                    string title = null;
                    string content = null;
                    string tmp = TextManager.Instance.GetText(item.Item.Description);
                    // A lookup that comes back empty or still ending in ".desc" (or ".name" for
                    // the title) is treated as missing text. When only the name exists, it is
                    // shown as the body with no title.
                    if(!string.IsNullOrEmpty(tmp) && !tmp.EndsWith(".desc")) {
                        content = tmp;
                    }
                    tmp = TextManager.Instance.GetText(item.Item.Name);
                    if(!string.IsNullOrEmpty(tmp) && !tmp.EndsWith(".name")) {
                        title = tmp;
                    }
                    if(content == null && title != null) {
                        content = title;
                        title = null;
                    }
                    // The image is offset by minus DefaultLineCount times 12 on Y. For example,
                    // with a count of 3 that is -36. The close callback reopens the inventory and
                    // reselects whatever _selectedItem is at that moment.
                    UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT,
                        title, content, null, item.Item.TextureLook,
                        new int[] {0, -Dialog.DefaultLineCount * 12},
                        false, false, 0, null, () => {
                            UiComponent.Instance.ShowInventory();
                            FindItem(_selectedItem.Item);
                        }
                    );
                }
                // Look focus and the detail panel are set for every non-null item, including those
                // that also opened a dialog.
                FocusOnLook();
                _itemInventoryDetail.setItem(item);
            }
        }

        public void ValidateItem(InventoryItemItem item, bool autoselectButton)
        {
            // A null item, or one wrapping a null Item, closes the menu: the validated item is
            // cleared, focus returns to the grid if it was elsewhere, and the highlighted button
            // gets OnExit.
            if(item == null || item.Item == null) {
                _validatedItem = null;
                if(!_focusIsOnItems) {
                    FocusOnItems();
                }
                if(_selectedButton != null) {
                    _selectedButton.OnExit();
                    _selectedButton = null;
                }
            } else if(_validatedItem == null || item != _validatedItem) {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"));
                _validatedItem = item;
                PrepareMenu(item);
                _buttonsContainer.Visible = true;
                FocusOnMenu();
                if(autoselectButton) {
                    // With _selectedButton null, an offset of 0 highlights child 0, which is the
                    // first item action, or the look button when the item has no actions.
                    SelectNextButton(0);
                } else {
                    _selectedButton = null;
                }
            }
        }

        public void PrepareMenu(InventoryItemItem item)
        {
            // The old buttons are always removed. For a null item, or one wrapping a null Item,
            // the container is left empty and keeps its previous size.
            _buttonsContainer.RemoveAllChildComponent();
            if(item != null && item.Item != null) {
                // One button per item action plus look and back. The layout loop uses this count
                // to index the container's children, so it must match the number of buttons added
                // below.
                int componentCount = item.Item.ItemActions.Count + 2;
                int width = 32;
                int height = 18;
                List<string> textContent = new List<string>();
                foreach(ItemAction action in item.Item.ItemActions) {
                    textContent.Add(action.Text);
                }
                textContent.Add(TextManager.Instance.GetText("item.look"));
                textContent.Add(TextManager.Instance.GetText("item.back"));
                foreach(string text in textContent) {
                    // A throwaway label measures each caption; the menu width becomes the widest
                    // caption (at least 32) plus 16. For example, captions 40 and 55 wide give 71.
                    Label textLabel = new Label("", BitmapFontsManager.Instance.GetFont(), text);
                    textLabel.UpdateGeometry(0);
                    if(width < textLabel.Width) {
                        width = textLabel.Width;
                    }
                }
                width += 16;
                NinepatchData offButtonNP = NinepatchManager.Instance.GetNinepatchData("ui_inventory2_menu_button_off");
                NinepatchData onButtonNP = NinepatchManager.Instance.GetNinepatchData("ui_inventory2_menu_button_on");
                // The hover look reuses the on ninepatch. The on state uses white and the off
                // state uses the inherited Gray colour.
                NinepatchData hoverButtonNP = onButtonNP;
                Color borderColorOn = Color.White;
                Color backColorOn = Color.White;
                Color textColorOn = Color.White;
                Color borderColorOff = Gray;
                Color backColorOff = Gray;
                Color textColorOff = Gray;
                foreach(ItemAction action in item.Item.ItemActions) {
                    TextButton actionButton = new TextButton(
                        "text-button-" + action.Text,
                        offButtonNP,
                        onButtonNP,
                        hoverButtonNP,
                        borderColorOn,
                        backColorOn,
                        textColorOn,
                        action.Text,
                        BitmapFontsManager.Instance.GetFont(),
                        borderColorOff,
                        backColorOff,
                        textColorOff,
                        0, 0, 0, width, height
                    );
                    // ExecuteAction's result decides whether the item's text is refreshed. The
                    // menu closes through FocusOnItems either way.
                    actionButton.Callback = () => {
                        bool doSave = action.ExecuteAction();
                        FocusOnItems();
                        if(doSave) {
                            item.UpdateText();
                        }
                    };
                    _buttonsContainer.AddChildComponent(actionButton);

                }
                TextButton lookButton = new TextButton("look-button",
                    offButtonNP,
                    onButtonNP,
                    hoverButtonNP,
                    borderColorOn,
                    backColorOn,
                    textColorOn,
                    TextManager.Instance.GetText("item.look"),
                    BitmapFontsManager.Instance.GetFont(),
                    borderColorOff,
                    backColorOff,
                    textColorOff,
                    0, 0, 0, width, height
                );
                lookButton.Callback = () => {
                    LookItem(item);
                };
                _buttonsContainer.AddChildComponent(lookButton);
                TextButton cancelButton = new TextButton("cancel-button",
                    offButtonNP,
                    onButtonNP,
                    hoverButtonNP,
                    borderColorOn,
                    backColorOn,
                    textColorOn,
                    TextManager.Instance.GetText("item.back"),
                    BitmapFontsManager.Instance.GetFont(),
                    borderColorOff,
                    backColorOff,
                    textColorOff,
                    0, 0, 0, width, height
                );
                // Closes the menu, hides its container at once rather than waiting for the next
                // Update, and plays the accept sound.
                cancelButton.Callback = () => {
                    ValidateItem(null, false);
                    _buttonsContainer.Visible = false;
                    SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_accept"));
                };
                _buttonsContainer.AddChildComponent(cancelButton);
                UpdateGeometry(0);
                // Organize menu
                int ynext = 0;
                // Children are placed from last to first, so back gets Y 0, look gets 17, and the
                // actions follow in reverse order. Each step is height - 1 = 17, so neighbouring
                // buttons overlap by 1 pixel. With one action, ynext ends at 51 and the container
                // height is 52 plus the top and bottom insets.
                for(int i = (componentCount - 1); i >= 0;i--) {
                    UiItem itemButton = _buttonsContainer.ContentItem.Children[i];
                    itemButton.X = 0;
                    itemButton.Y = ynext;
                    ynext += height - 1;
                }
                NinepatchData buttonsNP = _buttonsContainer.NinepatchData;
                _buttonsContainer.Width = width + buttonsNP.InsetRight + buttonsNP.InsetLeft;
                _buttonsContainer.Height = ynext + 1 + buttonsNP.InsetTop + buttonsNP.InsetBottom;
            }
        }

        public void SelectNextButton(int offset)
        {
            // The first call after a menu opens highlights child 0 with no sound. With only one
            // child the highlight stays on it and only OnEnter is repeated.
            if(_selectedButton == null) {
                _selectedButton = (TextButton)_buttonsContainer.ContentItem.Children[0];
            } else if(_buttonsContainer.ContentItem.Children.Count > 1) {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"));
                _selectedButton.OnExit();
                int nextIndex = _buttonsContainer.ContentItem.Children.IndexOf(_selectedButton);
                nextIndex += offset;
                // Wraps on child index: -1 goes to the last child and Count goes to 0. Because the
                // layout reverses the children, a lower index is further from Y 0.
                if(nextIndex < 0) {
                    nextIndex = _buttonsContainer.ContentItem.Children.Count - 1;
                }
                if(nextIndex >= _buttonsContainer.ContentItem.Children.Count) {
                    nextIndex = 0;
                }
                _selectedButton = (TextButton)_buttonsContainer.ContentItem.Children[nextIndex];
            }
            _selectedButton.OnEnter();
        }

        public bool IsMouseOverMenu()
        {
            // True only while the menu is visible and some child that is a Button reports the
            // mouse over it. A hidden menu always gives false.
            if(_buttonsContainer.Visible) {
                return _buttonsContainer.ContentItem.Children.Where((component) => {
                    return component is Button;
                }).Any((component) => {
                    return ((Button)component).IsMouseOver();
                });
            }
            return false;
        }

        /// <summary>
        /// Draws using the shared UI atlas from UiComponent.
        /// </summary>
        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
