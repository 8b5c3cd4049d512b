/*
 * A button drawn as three stacked Image children, for the up, down and hover states, with one of
 * them shown at a time. The input handlers switch which image is visible and then defer to Button.
 * The constructor overloads chain into the last one, filling in the same texture for several
 * states or white (untinted) colours.
 */
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui;

public class ImageButton : Button
{
    private readonly Image _buttonUp, _buttonDown, _buttonHover;
    private Color _colorUp, _colorDown, _colorHover;

    public ImageButton(string id, Texture buttonTexture, int x, int y, int z)
        : this(id, buttonTexture, Color.White, Color.White, Color.White, x, y, z)
    {
    }

    /// <summary>
    /// One texture serves all three states, told apart only by their tint colours.
    /// </summary>
    public ImageButton(string id, Texture buttonTexture, Color colorUp, Color colorDown, Color colorHover, int x,
        int y, int z)
        : this(id, buttonTexture, colorUp, buttonTexture, colorDown, buttonTexture, colorHover, x, y, z)
    {
    }

    /// <summary>
    /// The hover texture is reused for the pressed state, so pressing and hovering look the same.
    /// </summary>
    public ImageButton(string id, Texture buttonUpTexture, Texture buttonHoverTexture, int x, int y, int z)
        : this(id, buttonUpTexture, Color.White, buttonHoverTexture, Color.White, buttonHoverTexture, Color.White, x,
            y,
            z)
    {
    }

    /// <summary>
    /// The button takes its size from the up texture, which must therefore not be null; the down
    /// and hover images keep their own texture sizes.
    /// </summary>
    public ImageButton(string id, Texture buttonUpTexture, Color colorUp, Texture buttonDownTexture, Color colorDown,
        Texture buttonHoverTexture, Color colorHover, int x, int y, int z)
        : base(id, x, y, z, buttonUpTexture.Width, buttonUpTexture.Height)
    {
        _buttonUp = new Image("up-" + id, buttonUpTexture, 0, 0, 1);
        _buttonUp.Visible = true;
        _buttonUp.UpdateGeometry(0);
        AddChildComponent(_buttonUp);

        _colorUp = colorUp;
        _buttonUp.ColorSet(_colorUp);

        _buttonDown = new Image("down-" + id, buttonDownTexture, 0, 0, 1);
        _buttonDown.Visible = false;
        _buttonDown.UpdateGeometry(0);
        AddChildComponent(_buttonDown);

        _colorDown = colorDown;
        _buttonDown.ColorSet(_colorDown);

        _buttonHover = new Image("hover-" + id, buttonHoverTexture, 0, 0, 1);
        _buttonHover.Visible = false;
        _buttonHover.UpdateGeometry(0);
        AddChildComponent(_buttonHover);

        _colorHover = colorHover;
        _buttonHover.ColorSet(_colorHover);
    }

    public override void OnMousePressed()
    {
        _buttonUp.Visible = false;
        _buttonDown.Visible = true;
        _buttonHover.Visible = false;
        base.OnMousePressed();
    }

    public override void OnMouseReleased()
    {
        // After a release the pointer is treated as still over the button, so the hover image is
        // shown rather than the up image.
        _buttonUp.Visible = false;
        _buttonDown.Visible = false;
        _buttonHover.Visible = true;
        base.OnMouseReleased();
    }

    public override void OnEnter()
    {
        _buttonUp.Visible = false;
        _buttonDown.Visible = false;
        _buttonHover.Visible = true;
        base.OnEnter();
    }

    public override void OnExit()
    {
        _buttonUp.Visible = true;
        _buttonDown.Visible = false;
        _buttonHover.Visible = false;
        base.OnExit();
    }

    public override bool Visible
    {
        get => base.Visible;
        set
        {
            // Changing visibility resets the button to its up state whatever the value, so a
            // button hidden while pressed or hovered comes back looking idle.
            _buttonUp.Visible = true;
            _buttonDown.Visible = false;
            _buttonHover.Visible = false;
            base.Visible = value;
        }
    }

    public override bool Inputable
    {
        get => base.Inputable;
        set
        {
            // Enabling or disabling input also resets the button to its up state.
            _buttonUp.Visible = true;
            _buttonDown.Visible = false;
            _buttonHover.Visible = false;
            base.Inputable = value;
        }
    }

    /// <summary>
    /// The button reports the up image's atlas for all three child images.
    /// </summary>
    public override TextureAtlas TextureAtlas => _buttonUp.TextureAtlas;
}
