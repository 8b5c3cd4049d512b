/*
 * A toggle control made from four overlapping child images: unchecked, checked, and a hover
 * version of each. After a constructor, OnEnter, OnExit or a redrawing SelectedSet, exactly one of
 * the four images is visible. A mouse click toggles Selected, which redraws the control and runs
 * the callback. Entering and leaving with the mouse sets the hover flag and swaps to the matching
 * image, and SelectedSet reads that flag when the state changes under the pointer.
 */
using System;
using game.texture;
using game.input;
using Microsoft.Xna.Framework;

namespace game.ui;

public class Checkbox : UiItem
{
	/// <summary>
	/// Uses white for both the normal and the hover tint.
	/// </summary>
	public Checkbox(string id, Texture checkboxTexture, Texture checkboxCheckedTexture, int x, int y, int z)
		: this(id, checkboxTexture, checkboxCheckedTexture, new Color(255, 255, 255), new Color(255, 255, 255), x, y, z)
	{
	}

	/// <summary>
	/// Reuses the normal textures as the hover textures, so hovering changes only the tint to
	/// colorHover.
	/// </summary>
	public Checkbox(string id, Texture checkboxTexture, Texture checkboxCheckedTexture, Color colorUp, Color colorHover, int x, int y, int z)
		: this(id, checkboxTexture, checkboxCheckedTexture, colorUp, checkboxTexture, checkboxCheckedTexture, colorHover, x, y, z)
	{
	}

	/// <summary>
	/// The control takes its size from the unchecked texture. All four images sit at its origin and
	/// start hidden until OnExit below picks one.
	/// </summary>
	public Checkbox(string id, Texture checkboxTexture, Texture checkboxCheckedTexture, Color colorUp, Texture checkboxHover, Texture checkboxCheckedHover, Color colorHover, int x, int y, int z)
		: base(id, x, y, z, checkboxTexture.Width, checkboxTexture.Height, 1, false)
	{
		_checkbox = new Image("checkbox-" + id, checkboxTexture, 0, 0, 1)
		{
			Visible = false
		};
		_checkbox.UpdateGeometry();
		AddChildComponent(_checkbox);
		_checkboxChecked = new Image("checkbox-checked-" + id, checkboxCheckedTexture, 0, 0, 1)
		{
			Visible = false
		};
		_checkboxChecked.UpdateGeometry();
		AddChildComponent(_checkboxChecked);
		_colorUp = colorUp;
		_checkbox.ColorSet(_colorUp);
		_checkboxChecked.ColorSet(_colorUp);
		_checkboxHover = new Image("checkbox-" + id, checkboxHover, 0, 0, 1)
		{
			Visible = false
		};
		_checkboxHover.UpdateGeometry();
		AddChildComponent(_checkboxHover);
		_checkboxCheckedHover = new Image("checkbox-checked-" + id, checkboxCheckedHover, 0, 0, 1)
		{
			Visible = false
		};
		_checkboxCheckedHover.UpdateGeometry();
		AddChildComponent(_checkboxCheckedHover);
		_colorHover = colorHover;
		_checkboxHover.ColorSet(_colorHover);
		_checkboxCheckedHover.ColorSet(_colorHover);
		// A click toggles the state through Selected, so it both redraws and fires the callback.
		MouseListener = new MouseAdapter
		{
			MouseClickedAction = delegate
			{
				OnUse();
			},
			MouseEnteredAction = delegate
			{
				OnEnter();
			},
			MouseExitedAction = delegate
			{
				OnExit();
			}
		};
		// Shows the starting image. _selected is still false here, so the plain unchecked image
		// becomes visible.
		OnExit();
	}

	public void OnUse()
	{
		// Goes through the Selected setter so the display updates and the callback runs.
		Selected = !_selected;
	}

	public void OnEnter()
	{
		_hover = true;
		if (_selected)
		{
			_checkbox.Visible = false;
			_checkboxChecked.Visible = false;
			_checkboxHover.Visible = false;
			_checkboxCheckedHover.Visible = true;
		}
		else
		{
			_checkbox.Visible = false;
			_checkboxChecked.Visible = false;
			_checkboxHover.Visible = true;
			_checkboxCheckedHover.Visible = false;
		}
	}

	public void OnExit()
	{
		_hover = false;
		if (_selected)
		{
			_checkbox.Visible = false;
			_checkboxChecked.Visible = true;
			_checkboxHover.Visible = false;
			_checkboxCheckedHover.Visible = false;
		}
		else
		{
			_checkbox.Visible = true;
			_checkboxChecked.Visible = false;
			_checkboxHover.Visible = false;
			_checkboxCheckedHover.Visible = false;
		}
	}

	public Action Callback
	{
		set => _callback = value;
		get => _callback;
	}

	/// <summary>
	/// Clears the hover flag without changing the images, so the next redrawing SelectedSet shows a
	/// non-hover image.
	/// </summary>
	public override bool Inputable
	{
		set
		{
			_hover = false;
			base.Inputable = value;
		}
		get => base.Inputable;
	}

	/// <summary>
	/// Like Inputable, this clears the hover flag before passing the value to the base.
	/// </summary>
	public override bool Visible
	{
		set
		{
			_hover = false;
			base.Visible = value;
		}
		get => base.Visible;
	}

	public bool Selected
	{
		set => SelectedSet(value, true, true);
		get => _selected;
	}

	/// <summary>
	/// Passing changeDisplay as false stores the state but leaves the images unchanged until the
	/// next enter or exit. Passing fireEvent as false skips the callback. When fireEvent is true,
	/// the callback runs even if the value did not change.
	/// </summary>
	public void SelectedSet(bool selected, bool changeDisplay, bool fireEvent)
	{
		_selected = selected;
		if (changeDisplay)
		{
			if (_selected)
			{
				_checkbox.Visible = false;
				_checkboxChecked.Visible = !_hover;
				_checkboxHover.Visible = false;
				_checkboxCheckedHover.Visible = _hover;
			}
			else
			{
				_checkbox.Visible = !_hover;
				_checkboxChecked.Visible = false;
				_checkboxHover.Visible = _hover;
				_checkboxCheckedHover.Visible = false;
			}
		}
		if (fireEvent && _callback != null)
		{
			_callback();
		}
	}

	public override TextureAtlas TextureAtlas => _checkbox.TextureAtlas;

	private readonly Image _checkbox;

	private readonly Image _checkboxChecked;

	private readonly Image _checkboxHover;

	private readonly Image _checkboxCheckedHover;

	private readonly Color _colorUp;

	private readonly Color _colorHover;

	private bool _selected;

	private bool _hover;

	private Action _callback;
}
