/*
 * Declares the general graphics, audio, language and startup settings as Setting instances whose
 * current value starts at the given default, and lists all eleven in Values.
 */
namespace game.setting;

public class SettingsGeneral
{
    protected internal static Setting GFX_RESOLUTION = new Setting("graphics.resolution", "0x0");
    protected internal static Setting GFX_WINDOWED = new Setting("graphics.windowed", "false");
    protected internal static Setting GFX_BORDERLESS = new Setting("graphics.borderless", "false");
    protected internal static Setting GFX_VSYNC = new Setting("graphics.vsync", "true");
    protected internal static Setting GFX_MAX_FPS = new Setting("graphics.max_fps", "144");
    /// <summary>
    /// Volumes, gamma and the frame cap are stored as decimal text, like every value here, not as
    /// numbers.
    /// </summary>
    protected internal static Setting MUSIC_VOLUME = new Setting("music.volume", "70");
    protected internal static Setting SOUND_VOLUME = new Setting("sound.volume", "90");
    protected internal static Setting LOCALE = new Setting("language", "en");
    protected internal static Setting GAMMA = new Setting("gamma", "120");
    protected internal static Setting TEXT_REVEAL = new Setting("text.reveal", "true");
    protected internal static Setting FIRST_LAUNCH = new Setting("first.launch", "true");

    /// <summary>
    /// Values holds the eleven fields above in declaration order.
    /// </summary>
    protected internal static Setting[] Values = {
        GFX_RESOLUTION, GFX_WINDOWED, GFX_BORDERLESS, GFX_VSYNC, GFX_MAX_FPS,
        MUSIC_VOLUME, SOUND_VOLUME, LOCALE, GAMMA, TEXT_REVEAL, FIRST_LAUNCH
    };
}
