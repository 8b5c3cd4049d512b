/*
 * A base UI element that is itself a batch of quads, owns a tree of child items, and passes
 * keyboard, gamepad and mouse events down that tree. Property setters only raise dirty flags for
 * position, geometry and color, and these flags spread to children. Update later consumes the
 * flags in a fixed order (geometry, position, color), rebuilds the batch if any step marked it
 * stale, then recurses into children. Input rectangles are in pixels (coordinate times scale) and
 * are offset by the parent's input rectangle, so a parent must be refreshed before its children.
 * Subclasses supply the texture atlas.
 */
using System;
using System.Collections.Generic;
using game.batch;
using game.input;
using game.logger;
using game.sprite;
using game.texture;
using game.util;
using Microsoft.Xna.Framework;

namespace game.ui;

public abstract class UiItem : Batches, IAllInputListener
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(UiItem));
    public static readonly Color Blue = ColorUtil.ImportHexColor("0C54B6");
    public static readonly Color Blue2 = ColorUtil.ImportHexColor("438CF3");
    public static readonly Color Pink = ColorUtil.ImportHexColor("D01486");
    public static readonly Color Gray = ColorUtil.ImportHexColor("3B3B3B");
    public static readonly Color DarkGray = ColorUtil.ImportHexColor("646464");
    public static readonly Color TransparentDark = ColorUtil.ImportHexColor("00000066");
    public static readonly Color TransparentWhite = ColorUtil.ImportHexColor("FFFFFF66");
    public static readonly Color CjkDialogColor = ColorUtil.ImportHexColor("C98D3D");
    public static readonly Color CjkInventoryColor = ColorUtil.ImportHexColor("765746");
    /// <summary>
    /// The legend colors reuse other palette entries, so changing Pink or TransparentWhite changes
    /// them too.
    /// </summary>
    public static readonly Color LegendTextColor = Pink;
    public static readonly Color LegendTextShadowColor = TransparentWhite;

    private readonly string _id;
    /// <summary>
    /// Geometry that Update3DObject copies into the batch; UpdateGeometry and UpdateColor edit
    /// these quads in place.
    /// </summary>
    private readonly List<Quad> _quads;
    private readonly List<UiItem> _children;
    /// <summary>
    /// Absolute pixel rectangle used for mouse hit-testing, built from the parent's rectangle plus
    /// this item's scaled position and size.
    /// </summary>
    private Rectangle _inputRectangle;
    /// <summary>
    /// Scaled position and size of this item alone, without the parent offset that the input
    /// rectangle gets.
    /// </summary>
    private Rectangle _scissorRectangle;
    private int _x;
    private int _y;
    private int _z;
    private int _width;
    private int _height;
    private int _scale;
    private bool _visible = true;
    private bool _updatable = true;
    private bool _positionChanged;
    private bool _geometryChanged;
    /// <summary>
    /// Starts true so that the first Update builds the batch even when nothing has been changed
    /// yet.
    /// </summary>
    private bool _need3DUpdate = true;
    private bool _colorChanged;
    private UiItem _parentItem;
    private Color _color = Color.White;
    private bool _inputable = true;
    /// <summary>
    /// Set and cleared only by MouseMoved and the visibility setters; most mouse events are ignored
    /// while it is false.
    /// </summary>
    private bool _mouseInside;
    private IKeyListener _keyListener;
    private IGamepadListener _gamepadListener;
    private IMouseListener _mouseListener;

    /// <summary>
    /// Scale starts at 1, so pixel sizes equal logical sizes until a parent or caller raises it.
    /// Both rectangles stay empty until the first geometry or position update fills them.
    /// </summary>
    protected UiItem(string id, int x = 0, int y = 0, int z = 0, int width = 0, int height = 0, int batchPoolInitialSize = 1,
        bool logPool = false) : base($"UiItem_{id}", batchPoolInitialSize, 512, false, false, logPool)
    {
        _id = id;
        _x = x;
        _y = y;
        _z = z;
        _width = width;
        _height = height;
        _scale = 1;

        _children = new List<UiItem>();
        _quads = new List<Quad>();

        _inputRectangle = new Rectangle(0, 0, 0, 0);
        _scissorRectangle = new Rectangle(0, 0, 0, 0);
    }

    /// <summary>
    /// UpdateGeometry also reapplies color and clears that flag, so after a geometry change the
    /// separate color step is skipped. Children run after their parent, so a child's input
    /// rectangle reads the parent's rectangle after it has been refreshed.
    /// </summary>
    public virtual void Update(int elapsedMilliseconds)
    {
        // A non-updatable item freezes its whole subtree, because children are only reached
        // through this loop.
        if (!_updatable)
        {
            return;
        }

        if (_geometryChanged)
        {
            UpdateGeometry(elapsedMilliseconds);
        }

        if (_positionChanged)
        {
            UpdatePosition(elapsedMilliseconds);
        }

        if (_colorChanged)
        {
            UpdateColor(elapsedMilliseconds);
        }

        if (_need3DUpdate)
        {
            Update3DObject();
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].Update(elapsedMilliseconds);
        }
    }

    public virtual void UpdateGeometry(int elapsedMilliseconds = 0)
    {
        // Only the first quad's scale is compared, so all quads are expected to share one scale.
        // For example, when scale goes from 1 to 2, every quad gets Scale 2 and recomputes its
        // vertices; if the first quad already has the current scale, no quad is touched.
        if (_quads.Count != 0 && _scale != _quads[0].Scale)
        {
            for (var i = 0; i < _quads.Count; i++)
            {
                var quad = _quads[i];
                quad.Scale = _scale;
                quad.ComputeVerticesPosition();
            }
        }

        UpdateInputRectangle();
        UpdateScissorRectangle();
        // Recoloring here also clears _colorChanged, which is why Update does not color a second
        // time in the same frame.
        UpdateColor(elapsedMilliseconds);

        _geometryChanged = false;
        _need3DUpdate = true;
    }

    public virtual void UpdatePosition(int elapsedMilliseconds)
    {
        UpdateInputRectangle();
        UpdateScissorRectangle();

        _positionChanged = false;
        _need3DUpdate = true;
    }

    public virtual void UpdateColor(int elapsedMilliseconds)
    {
        for (var i = 0; i < _quads.Count; i++)
        {
            _quads[i].SetVerticesColor(_color);
        }

        _colorChanged = false;
        _need3DUpdate = true;
    }

    /// <summary>
    /// Example: parent input rectangle left = 100, child X = 10, scale = 2, width = 30 gives child
    /// left 120 and width 60. The recursion at the end keeps every descendant in line with the new
    /// position.
    /// </summary>
    public virtual void UpdateInputRectangle()
    {
        float localXPos = X * Scale;
        if (ParentItem != null)
        {
            localXPos += ParentItem.InputRectangle.Left;
        }

        float localYPos = Y * Scale;
        if (ParentItem != null)
        {
            localYPos += ParentItem.InputRectangle.Top;
        }

        _inputRectangle.Location = new Point((int)localXPos, (int)localYPos);
        _inputRectangle.Size = new Point(_width * _scale, _height * _scale);

        foreach (var uiItem in _children)
        {
            uiItem.UpdateInputRectangle();
        }
    }

    /// <summary>
    /// Unlike the input rectangle, this one is not offset by the parent, so it stays relative to
    /// the parent item.
    /// </summary>
    public virtual void UpdateScissorRectangle()
    {
        _scissorRectangle.Location = new Point(_x * _scale, _y * _scale);
        _scissorRectangle.Size = new Point(_width * _scale, _height * _scale);
    }

    /// <summary>
    /// Rebuilds the batch from scratch from the current quad list, so edits to Quads appear only
    /// after this runs.
    /// </summary>
    public virtual void Update3DObject()
    {
        Clear();
        AddQuads(_quads, false);
        Finish();

        _need3DUpdate = false;
    }

    public virtual void Display()
    {
        _visible = true;
    }

    /// <summary>
    /// Hiding also turns input off, but Display does not turn it back on, so callers must set
    /// Inputable again after showing the item.
    /// </summary>
    public virtual void Hide()
    {
        _visible = false;
        Inputable = false;
    }

    public virtual bool Inputable
    {
        get => _inputable;
        set => _inputable = value;
    }

    /// <summary>
    /// A hidden or non-inputable item stops the event for its whole subtree. Otherwise its own
    /// listener runs first, then the children in list order.
    /// </summary>
    public virtual void KeyPressed(KeyEvent keyEvent)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_keyListener != null)
        {
            _keyListener.KeyPressed(keyEvent);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].KeyPressed(keyEvent);
        }
    }

    public virtual void KeyLongPressed(KeyEvent keyEvent)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_keyListener != null)
        {
            _keyListener.KeyLongPressed(keyEvent);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].KeyLongPressed(keyEvent);
        }
    }

    public virtual void KeyReleased(KeyEvent keyEvent)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_keyListener != null)
        {
            _keyListener.KeyReleased(keyEvent);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].KeyReleased(keyEvent);
        }
    }

    /// <summary>
    /// Gamepad events follow the same gating and order as key events.
    /// </summary>
    public virtual void ButtonPressed(GamepadEvent gamepadEvent)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_gamepadListener != null)
        {
            _gamepadListener.ButtonPressed(gamepadEvent);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].ButtonPressed(gamepadEvent);
        }
    }

    public virtual void ButtonLongPressed(GamepadEvent gamepadEvent)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_gamepadListener != null)
        {
            _gamepadListener.ButtonLongPressed(gamepadEvent);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].ButtonLongPressed(gamepadEvent);
        }
    }

    public virtual void ButtonReleased(GamepadEvent gamepadEvent)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_gamepadListener != null)
        {
            _gamepadListener.ButtonReleased(gamepadEvent);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].ButtonReleased(gamepadEvent);
        }
    }

    /// <summary>
    /// Besides visibility and Inputable, the pointer must be inside; only MouseMoved sets that
    /// state, so presses reach an item only after a move event has placed the pointer over its
    /// input rectangle.
    /// </summary>
    public void MousePressed(MouseEvent e)
    {
        if (!_visible || !Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MousePressed(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MousePressed(e);
        }
    }

    public void MouseLongPressed(MouseEvent e)
    {
        if (!_visible || !Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseLongPressed(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseLongPressed(e);
        }
    }

    public void MouseReleased(MouseEvent e)
    {
        if (!_visible || !Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseReleased(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseReleased(e);
        }
    }

    public void MouseClicked(MouseEvent e)
    {
        if (!_visible || !Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseClicked(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseClicked(e);
        }
    }

    /// <summary>
    /// Unlike press, click and scroll, there is no pointer-inside check, so every visible,
    /// inputable item in the subtree receives the double click.
    /// </summary>
    public void MouseDoubleClicked(MouseEvent e)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseDoubleClicked(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseDoubleClicked(e);
        }
    }

    public void MouseScrolled(MouseEvent e)
    {
        if (!_visible || !Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseScrolled(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseScrolled(e);
        }
    }

    /// <summary>
    /// The own listener gets every move, but children get moves only while the pointer is inside
    /// this item's input rectangle.
    /// </summary>
    public void MouseMoved(MouseEvent e)
    {
        if (!_visible || !Inputable)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseMoved(e);
        }

        if (_inputRectangle.Contains(e.InputX, e.InputY))
        {
            if (!_mouseInside)
            {
                // The flag is set before MouseEntered is called because MouseEntered returns early
                // unless _mouseInside is true.
                _mouseInside = true;
                MouseEntered(e);
            }

            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].MouseMoved(e);
            }

            return;
        }

        if (_mouseInside)
        {
            // MouseExited runs before the flag is cleared because it also requires _mouseInside to
            // be true.
            MouseExited(e);
            _mouseInside = false;
        }
    }

    /// <summary>
    /// Children are told as well, but each one reacts only if its own _mouseInside is already set
    /// by its own MouseMoved.
    /// </summary>
    public void MouseEntered(MouseEvent e)
    {
        if (!Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseEntered(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseEntered(e);
        }
    }

    public void MouseExited(MouseEvent e)
    {
        if (!Inputable || !_mouseInside)
        {
            return;
        }

        if (_mouseListener != null)
        {
            _mouseListener.MouseExited(e);
        }

        for (var i = 0; i < _children.Count; i++)
        {
            _children[i].MouseExited(e);
        }
    }

    public override string ToString()
    {
        return _id;
    }

    public virtual bool Visible
    {
        get => _visible;
        set
        {
            // Clearing _mouseInside on hide means that, once the item is shown again, the next
            // move inside fires MouseEntered again.
            _visible = value;
            if (!_visible)
            {
                _mouseInside = false;
            }
        }
    }

    public bool Updatable
    {
        get => _updatable;
        set
        {
            _updatable = value;
            if (!_updatable)
            {
                _mouseInside = false;
            }
        }
    }

    public Color Color => _color;

    /// <summary>
    /// The color is marked dirty only when it actually changes. With recursive set, the color is
    /// still pushed to every descendant even when this item's color was already equal.
    /// </summary>
    public void ColorSet(Color color, bool recursive = false)
    {
        if (_color != color)
        {
            _color = color;
            _colorChanged = true;
        }

        if (recursive)
        {
            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].ColorSet(color, true);
            }
        }
    }

    /// <summary>
    /// PositionChanged cascades to every descendant, because their input rectangles depend on this
    /// item's position.
    /// </summary>
    public virtual int X
    {
        get => _x;
        set
        {
            if (_x == value)
            {
                return;
            }

            _x = value;
            PositionChanged = true;
        }
    }

    public virtual int Y
    {
        get => _y;
        set
        {
            if (_y == value)
            {
                return;
            }

            _y = value;
            PositionChanged = true;
        }
    }

    public int Z
    {
        get => _z;
        set
        {
            if (_z == value)
            {
                return;
            }

            _z = value;
            PositionChanged = true;
        }
    }

    public virtual int Width
    {
        get => _width;
        set
        {
            if (_width == value)
            {
                return;
            }

            _width = value;
            GeometryChanged = true;
        }
    }

    public virtual int Height
    {
        get => _height;
        set
        {
            if (_height == value)
            {
                return;
            }

            _height = value;
            GeometryChanged = true;
        }
    }

    /// <summary>
    /// Values below 1 are ignored. A new scale overwrites the scale of every descendant; for
    /// example, setting 3 on a parent sets 3 on all children and grandchildren and flags their
    /// geometry.
    /// </summary>
    public int Scale
    {
        get => _scale;
        set
        {
            if (_scale == value || value < 1)
            {
                return;
            }

            _scale = value;
            GeometryChanged = true;

            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].Scale = _scale;
            }
        }
    }

    public Rectangle ScissorRectangle
    {
        get => _scissorRectangle;
        set => _scissorRectangle = value;
    }

    public string Id => _id;

    public bool Need3DUpdate
    {
        get => _need3DUpdate;
        set => _need3DUpdate = value;
    }

    public List<Quad> Quads => _quads;

    public UiItem ParentItem
    {
        get => _parentItem;
        set => _parentItem = value;
    }

    public List<UiItem> Children => _children;

    /// <summary>
    /// Null or duplicate children are rejected and false is returned. The child takes this item's
    /// scale, but its rectangles are only recomputed on a later update.
    /// </summary>
    public virtual bool AddChildComponent(UiItem childItem)
    {
        if (childItem == null || _children.Contains(childItem))
        {
            return false;
        }

        _children.Add(childItem);
        childItem.ParentItem = this;
        childItem.Scale = Scale;
        return true;
    }

    /// <summary>
    /// The index follows List.Insert rules, so an index outside 0..Count throws.
    /// </summary>
    public virtual bool InsertChildComponent(int index, UiItem childItem)
    {
        if (childItem == null || _children.Contains(childItem))
        {
            return false;
        }

        _children.Insert(index, childItem);
        childItem.ParentItem = this;
        childItem.Scale = Scale;
        return true;
    }

    /// <summary>
    /// Parent links are cleared before the list is emptied, so removed items no longer offset their
    /// input rectangles by this item.
    /// </summary>
    public virtual void RemoveAllChildComponent()
    {
        foreach (var uiItem in _children)
        {
            uiItem.ParentItem = null;
        }

        _children.Clear();
    }

    /// <summary>
    /// A null argument counts as success and returns true. Otherwise the result is whether the list
    /// held the item.
    /// </summary>
    public virtual bool RemoveChildComponent(UiItem childItem)
    {
        if (childItem == null)
        {
            return true;
        }

        var result = _children.Remove(childItem);
        childItem.ParentItem = null;
        return result;
    }

    /// <summary>
    /// Matching children are detached first, then removed; returns true only if at least one child
    /// matched.
    /// </summary>
    public virtual bool RemoveChildComponent(Predicate<UiItem> predicate)
    {
        if (predicate == null)
        {
            return false;
        }

        _children.FindAll(predicate).ForEach(component => { component.ParentItem = null; });

        return _children.RemoveAll(predicate) > 0;
    }

    public bool ColorChanged
    {
        get => _colorChanged;
        set => _colorChanged = value;
    }

    /// <summary>
    /// Setting true always marks the batch stale, even if the flag was already set. It cascades to
    /// children only on a false-to-true change, and clearing the flag never cascades.
    /// </summary>
    public bool PositionChanged
    {
        get => _positionChanged;
        set
        {
            if (value)
            {
                _need3DUpdate = true;
            }

            if (_positionChanged == value)
                return;

            _positionChanged = value;
            if (!_positionChanged)
                return;

            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].PositionChanged = true;
            }
        }
    }

    /// <summary>
    /// Same rules as PositionChanged: true marks the batch stale and cascades only when the flag
    /// was previously false.
    /// </summary>
    public bool GeometryChanged
    {
        get => _geometryChanged;
        set
        {
            if (value)
            {
                _need3DUpdate = true;
            }

            if (_geometryChanged == value)
                return;

            _geometryChanged = value;
            if (!_geometryChanged)
                return;

            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].GeometryChanged = true;
            }
        }
    }

    public Rectangle InputRectangle
    {
        get => _inputRectangle;
        set => _inputRectangle = value;
    }

    public IKeyListener KeyListener
    {
        get => _keyListener;
        set => _keyListener = value;
    }

    public IGamepadListener GamepadListener
    {
        get => _gamepadListener;
        set => _gamepadListener = value;
    }

    public IMouseListener MouseListener
    {
        get => _mouseListener;
        set => _mouseListener = value;
    }

    /// <summary>
    /// Each concrete item supplies its own atlas.
    /// </summary>
    public abstract TextureAtlas TextureAtlas { get; }
}
