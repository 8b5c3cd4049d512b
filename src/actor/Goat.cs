/*
 * Goats show a heart expression only while their interactive object is in the "follow" state and
 * they are both visible and enabled. The heart is re-evaluated whenever the interactive's state
 * changes, through a handler registered in AfterInit, and whenever Visible or Enabled is set. It
 * is animated on each Update. Goat01 and Goat02 add nothing. Goat03 adds an amulet expression that
 * is shown only on explicit request and forced hidden when the goat becomes invisible or disabled.
 */
using System;
using game.texture;
using game.expression;
using game.interaction.action.advanced;
using game.interaction.evnt.tile;

namespace game.actor
{
    public class Goat : BeingDefault
    {
        private readonly ExpressionPack heartExpressionPack;

        private bool _enabled;

        public Goat(string id, int tileX, int tileY, float z) : base(id, tileX, tileY, z)
        {
            heartExpressionPack = new ExpressionPack(this, TexturePackManager.Instance.GetTexturePack("heart_goat"));
            // The heart starts hidden; only UpdateExpressionPack can reveal it.
            heartExpressionPack.Hidden = true;
        }

        public override bool AfterInit()
        {
            // The handler ignores the activator and just re-evaluates the heart's visibility.
            InteractiveObject.AddInteractionToEvent(TileEventType.ON_STATE_CHANGE,
                new LambdaAction(new Action<Actor>(activator => { UpdateExpressionPack(); })));

            return base.AfterInit();
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            heartExpressionPack.Update(elapsedMilliseconds);
        }

        protected void UpdateExpressionPack()
        {
            if ("follow" == InteractiveObject.State)
            {
                // For example, state "follow" with Visible true and Enabled false leaves the heart
                // hidden.
                heartExpressionPack.Hidden = !this.Visible || !Enabled;
            }
            else
            {
                heartExpressionPack.Hidden = true;
            }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                UpdateExpressionPack();
            }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                UpdateExpressionPack();
            }
        }
    }

    public class Goat01 : Goat
    {
        public Goat01(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
        }
    }

    public class Goat02 : Goat
    {
        public Goat02(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
        }
    }

    public class Goat03 : Goat
    {
        private readonly ExpressionPack _amuletExpressionPack;

        public Goat03(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
            _amuletExpressionPack =
                new ExpressionPack(this, TexturePackManager.Instance.GetTexturePack("amulet_goat"));
            _amuletExpressionPack.Hidden = true;
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            _amuletExpressionPack.Update(elapsedMilliseconds);
        }

        public void SetAmuletExpressionVisible(bool visible)
        {
            _amuletExpressionPack.Hidden = !visible;
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                // This only hides the amulet; becoming visible or enabled again does not bring it
                // back without another SetAmuletExpressionVisible(true).
                if (!Visible || !Enabled)
                {
                    SetAmuletExpressionVisible(false);
                }
            }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                if (!Visible || !Enabled)
                {
                    SetAmuletExpressionVisible(false);
                }
            }
        }
    }
}
