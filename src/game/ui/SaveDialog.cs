/*
 * Shows a save dialog with a photo that slides in from far left and settles at the horizontal
 * center. Display removes the previous photo and picks a texture by game state in priority order:
 * a devil variable, then a broken glasses item, then a damned building with two extra photos, and
 * otherwise the four plain photos. It then inserts the new image as the first child. Update eases
 * the photo toward the center in 16 ms steps.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.persistence;
using game.text;
using game.texture;
using game.util;

namespace game.ui
{
    public class SaveDialog : SubtitleDialog
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SaveDialog));

        private int _elapsedTime;

        private Image _photoImage;

        public SaveDialog()
        {
            _photoImage = new Image("photo", TextureManager.Instance.GetTexture("photocopy_01"), 0, 0, 0);
            AddChildComponent(_photoImage);
            UpdateGeometry(0);

            // get default text
            Setup(TextManager.Instance.GetText("actor.Photocopier01.02.Yes"), true);
        }

        public override void Display()
        {
            RemoveChildComponent(_photoImage);
            string textureName = "photocopy_01";
            // set photo
            try
            {
                // variables condition
                List<string> availablePhotos;
                if (PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("BRIANST", "devil"))
                {
                    availablePhotos = new List<string>() { "photocopy_devil" };
                }
                // item condition
                else if (PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount("glasses_broken")> 0)
                {
                    availablePhotos = new List<string> { "photocopy_no_glasses" };
                }
                // building state condition
                else if (PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("BUILDING", "damned"))
                {
                    availablePhotos = new List<string> { "photocopy_01", "photocopy_02", "photocopy_03", "photocopy_04", "photocopy_damned_01", "photocopy_damned_02" };
                }
                else
                {
                    availablePhotos = new List<string> { "photocopy_01", "photocopy_02", "photocopy_03", "photocopy_04"};
                }
                // One name is drawn with RandomUtil from the chosen list. If any exception is
                // thrown, the default photocopy_01 stays.
                textureName = availablePhotos[RandomUtil.Random(availablePhotos.Count)];
             }
            catch (Exception)
            {
            }

            var texture = TextureManager.Instance.GetTexture(textureName);
            // A starting X of -10000 places the photo far to the left so that Update can slide it
            // in. Y is recomputed on the first step.
            _photoImage = new Image("photo", texture, -10000, -100, 0);
            AddChildComponent(_photoImage);

            // The photo is moved to index 0 of Children, ahead of the components the dialog
            // already holds.
            Children.Remove(_photoImage);
            Children.Insert(0, _photoImage);
            _elapsedTime = 0;
            base.Display();
        }

        public override void Update(int elapsedMilliseconds)
        {
            _elapsedTime += elapsedMilliseconds;
            // Time accumulates, one step runs per call once 16 ms have built up, and the rest
            // carries over. A 40 ms frame moves one step and leaves 24. Calls that bring the total
            // to less than 16 skip base.Update.
            if (_elapsedTime < 16)
            {
                return;
            }
            _elapsedTime -= 16;
            var newX = (Width - _photoImage.Width) / 2;
            var currentX = _photoImage.X;
            // The photo moves a tenth of the remaining distance. It snaps to the center when
            // within 4, or when the step no longer changes X. Example: X -10000 heading for 100
            // becomes -8990.
            currentX = currentX - (currentX - newX) / 10;
            if (Math.Abs(newX - currentX) < 4 || currentX == _photoImage.X)
            {
                currentX = newX;
            }
            _photoImage.X = currentX ;
            _photoImage.Y = (Height - _photoImage.Height) / 2;
            base.Update(elapsedMilliseconds);
        }
    }
}
