/*
 * Turns mouse events into a use action that plays a sound and runs a callback. Without Repeat, use
 * fires once on a release that follows a press. With Repeat, it fires on the first press and then
 * again for each full 100 ms the button stays held. Leaving the button or changing Visible or
 * Inputable clears the pressed and hover state, so a later release does not fire.
 */
using System;
using game.input;
using game.sound;

namespace game.ui;

public abstract class Button : UiItem
{
	private bool _repeat;
	private int _timer;
	private static readonly int RepeatSpeed = 100;
	private readonly int _repeatSpeed = Button.RepeatSpeed;
	private bool _down;
	private bool _hover;
	private bool _silent;
	private SoundFx _soundHover;
	private SoundFx _soundUse;
	private Action _callback;

	protected Button(string id, int x, int y, int z, int width, int height) : base(id, x, y, z, width, height, 1)
	{
		this.MouseListener = new MouseAdapter()
		{
			MouseReleasedAction = _ =>
			{
				this.OnMouseReleased();
			},
			MousePressedAction = _ =>
			{
				this.OnMousePressed();
			},
			MouseEnteredAction = _ =>
			{
				this.OnEnter();
			},
			MouseExitedAction = _ =>
			{
				this.OnExit();
			},
		};
	}

	public override void Update(int elapsedMilliseconds)
	{
		base.Update(elapsedMilliseconds);

		//检查是否处于重复模式
		if (this._repeat)
		{
			//检查按钮是否按下
			if (this._down)
			{
				//更新时间循环
				this._timer += elapsedMilliseconds;
				// The remainder carries over. For example, 250 ms held fires twice and keeps 50.
				// Because the test is strict, exactly 100 ms does not fire yet.
				while (this._timer > this._repeatSpeed)
				{
					this._timer -= this._repeatSpeed;
					this.OnUse();
				}
			}
			else
			{
				//始终将计时器重置为0
				this._timer = 0;
			}
		}
	}

	public virtual void OnMousePressed()
	{
		// The first press in repeat mode fires at once, and the timer then handles repeats.
		if (!this._down && this._repeat)
		{
			this.OnUse();
		}

		this._down = true;
	}

	public virtual void OnMouseReleased()
	{
		// Non-repeat buttons fire on release only when the press also happened on this button.
		if (this._down && !this._repeat)
		{
			this.OnUse();
		}

		this._down = false;
	}

	public bool IsMouseOver()
	{
		return this._hover;
	}

	public void OnUse()
	{
		//播放适当的声音，只有在静音模式是提供和假的
		if (!this._silent && this._soundUse != null)
		{
			SoundMusicComponent.Instance.Play(this._soundUse);
		}

		//运行回调，如果提供了一个
		if (this._callback != null) this._callback.Invoke();
	}

	public virtual void OnEnter()
	{
		this._hover = true;
		if (!this._silent && this._soundHover != null)
		{
			SoundMusicComponent.Instance.Play(this._soundHover);
		}
	}

	public virtual void OnExit()
	{
		//如果鼠标离开，则停止按钮下沉
		this._down = false;
		this._hover = false;
	}

	public Action Callback
	{
		get => this._callback;
		set => this._callback = value;
	}

	//覆盖输入状态设置，过渡到_down和_hover为假
	public override bool Inputable
	{
		get => base.Inputable;
		set
		{
			this._down = false;
			this._hover = false;
			base.Inputable = value;
		}
	}

	//覆盖可见状态设置，过渡到_down和_hover为假
	public override bool Visible
	{
		get => base.Visible;
		set
		{
			this._down = false;
			this._hover = false;
			base.Visible = value;
		}
	}

	//按钮属性
	public bool Repeat
	{
		get => this._repeat;
		set => this._repeat = value;
	}

	public SoundFx SoundHover
	{
		get => this._soundHover;
		set => this._soundHover = value;
	}

	public SoundFx SoundUse
	{
		get => this._soundUse;
		set => this._soundUse = value;
	}

	/// <summary>
	/// 当试图播放不想要的声音时
	/// </summary>
	public bool Silent
	{
		get => this._silent;
		set => this._silent = value;
	}
}
