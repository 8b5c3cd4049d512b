/*
 * Usable item that disarms static mines in front of the hero. It offsets a test position ahead of
 * the hero in its facing direction and takes enabled mines that are not yet deactivated, nearest
 * first. It deactivates the first mine whose close zone meets that position and whose state allows
 * it. If none qualifies, a wider zone is checked, and the nearest mine there produces a spoken
 * hint instead. The return value tells whether anything happened.
 */
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.actor.mine;
using game.component;
using game.interactive;
using game.sprite;
using game.text;
using game.texture;
using game.timer;
using game.ui;
using game.zone;

namespace game.item.use
{
    public class Pen : UseItem
    {
        /// <summary>
        /// Both zones are sized from 48 and 64 minus Hero.ACTIVATION_OFFSET. Each is moved onto the
        /// current mine before testing, so a single instance serves every mine.
        /// </summary>
        private readonly CircleZone deactivationZone = new CircleZone(0, 0,
            48 - Hero.ACTIVATION_OFFSET, 48 - Hero.ACTIVATION_OFFSET);

        private readonly CircleZone tooFarDeactivationZone = new CircleZone(0, 0,
            64 - Hero.ACTIVATION_OFFSET, 64 - Hero.ACTIVATION_OFFSET);

        public Pen() : base(10, 0)
        {
        }

        public override bool ExecuteUseItemAction()
        {
            Hero hero = InteractivesComponent.Instance.GetHero();
            // put in front
            float deactivationCenterX = hero.CurrentOrientation.GetXOrientation() * Hero.ACTIVATION_OFFSET;
            float deactivationCenterY = hero.CurrentOrientation.GetYOrientation() * Hero.ACTIVATION_OFFSET;

            // apply pen to mine
            List<MineStatic> mines = InteractivesComponent.Instance.InteractiveObjects
                .Select(o => o.Actor).OfType<MineStatic>()
                .Where(mine => mine.Enabled && !mine.IsDeactivated) // already done mines
                .ToList();
            // Ascending distance, so both loops below act on the nearest qualifying mine.
            mines.Sort((o1, o2) => o1.CalculateDistanceToTarget(hero).CompareTo(o2.CalculateDistanceToTarget(hero)));
                
            foreach (MineStatic mine in mines)
            {
                deactivationZone.UpdateCoordinates(mine.X, mine.Y);
                if (hero.Zones[0].IntersectZone(deactivationCenterX, deactivationCenterY, deactivationZone))
                {
                    // A mine in range whose current state refuses DEACTIVATE is passed over, and
                    // the next nearest one is tried.
                    if (mine.MineStateMachine.CurrentState.CanTriggerTransition(MineTransitions.DEACTIVATE))
                    {
                        mine.MineStateMachine.TriggerTransition(MineTransitions.DEACTIVATE);
                        UiComponent.Instance.HideCurrentComponent();
                        return true;
                    }
                }
            }

            // Second pass with the larger zone; it only reports and never deactivates.
            foreach (MineStatic mine in mines)
            {
                tooFarDeactivationZone.UpdateCoordinates(mine.X, mine.Y);
                if (hero.Zones[0].IntersectZone(deactivationCenterX, deactivationCenterY, tooFarDeactivationZone))
                {
                    string text;
                    UiComponent.Instance.HideCurrentComponent();
                    // A moving mine ends the use silently: the UI has already been hidden and no
                    // dialog is queued.
                    if (mine is MineMoving)
                    {
                        return true;
                    }

                    if (mine.MineStateMachine.CurrentState is MineStateWarn)
                    {
                        text = TextManager.Instance.GetText("use.item.Mine.Face");
                    }
                    else
                    {
                        text = TextManager.Instance.GetText("actor.Mine.Far.01");
                    }

                    // The dialog is queued through the timer instead of being shown at once, after
                    // the current UI component was hidden above.
                    TimerComponent.Instance.AddTimedCallback(1,1,true,false, () =>
                    {
                        UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT,
                                TextManager.Instance.GetText("name.Brian"), text,
                                TextureManager.Instance.GetTexture("people_brian_doubt_o"), null, new[] { 0, 0 }, true, false, 0, null,
                                () =>
                                {
                                    UiComponent.Instance.HideCurrentComponent();
                                });
                    } );
                    return true;
                }
            }
            // No mine was near enough in either pass.
            return false;
        }
    }   
}
