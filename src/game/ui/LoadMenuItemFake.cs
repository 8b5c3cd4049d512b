using game.component;
using game.input;
using game.ninepatch;
using game.persistence;
using game.persistence.pojo;
using game.sound;
using game.text;
using game.timer;
using game.util;

using System;

namespace game.ui
{
    /// <summary>
    /// A row that runs the same accept, fade, freeze and hide sequence, but calls a caller-supplied
    /// action instead of restoring a save, and logs nothing.
    /// </summary>
    public class LoadMenuItemFake : LoadMenuItem
    {
        private Action _callback;

        public LoadMenuItemFake(LoadMenu loadMenu, SavePojo fakeSavePojo, Action callback, int index) : base(loadMenu, fakeSavePojo, index)
        {
            _callback = callback;
        }

        public override void Load()
        {
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_accept"));

            // Fade out the screen
            ScreenFaderComponent.Instance.StartFadeIn(1);

            // Remove the listener
            this.LoadMenu.Inputable = false;

            // Add a callback to execute the main action after the fade in completion
            TimerComponent.Instance.AddTimedCallback(UiComponent.FadeTimer, 1, true, true,
            delegate()
            {
                UiComponent.Instance.QuitGame(null, delegate ()
                    {
                        // The callback is invoked without a null check, so it must be non-null
                        // when the quit completes.
                        _callback.Invoke();
                    });
            });

            // Then freeze the game
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);

            // Hide the current component, so we won't have event on the item
            UiComponent.Instance.HideCurrentComponent();
        }
    }
}
