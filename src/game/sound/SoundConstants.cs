namespace game.sound
{
    public static class SoundConstants
    {
        public const string FX_UI_SWITCH_OPTIONS = "fx_ui_switch_options";
        public const string FX_UI_ACCEPT = "fx_ui_accept";
    }
}
