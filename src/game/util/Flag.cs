/*
 * Mutable boolean holder in which On and Off are two views of one field. Setting Off to true
 * clears On, and SetState does the same as assigning On.
 */
namespace game.util
{
    public class Flag
    {
        private bool _on;

        public Flag(bool state = false)
        {
            this._on = state;
        }

        public bool On
        {
            get { return _on; } 
            set { _on = value; }
        }

        public bool Off
        {
            get { return _on == false; } 
            set { _on = !value; }
        }

        public void SetState(bool on)
        {
            _on = on;
        }
    }
}
