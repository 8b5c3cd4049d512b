/*
 * Draws a resizable bordered box as nine textured quads: corners at source-inset size, edges and
 * centre stretched to fill the rest. It also owns an inner content item, and every child added
 * goes into it. UpdateGeometry rebuilds the quads from X, Y, Width and Height and re-fits the
 * content item inside the content insets. UpdatePosition only shifts the existing quads by how far
 * the box has moved. With adjustToContentSize, sizes given to the constructor and setters count as
 * content size, and the insets are added on top.
 */
using game.input;
using game.texture;
using game.ninepatch;
using game.sprite;

using MonoGame.Framework.Utilities;

using System;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;

namespace game.ui
{
    public class Ninepatch : UiItem
    {
        private readonly NinepatchData _ninepatchData;
        private readonly NinepatchContentItem _contentItem;

        private readonly bool _adjustToContentSize;

        private Quad _topLeftSprite;
        private Quad _topSprite;
        private Quad _topRightSprite;

        private Quad _centerLeftSprite;
        private Quad _centerSprite;
        private Quad _centerRightSprite;

        private Quad _bottomLeftSprite;
        private Quad _bottomSprite;
        private Quad _bottomRightSprite;

        // Temporary object for optimisation purpose
        private Quad _tmpQuad;

        /// <summary>
        /// With adjustToContentSize, a requested width of 80 and insets of 4 + 4 give a base width
        /// of 88. The content item starts at the unadjusted size and is re-fitted by
        /// UpdateGeometry.
        /// </summary>
        public Ninepatch(string id, NinepatchData ninepatchData, int x, int y, int z, int width, int height, bool adjustToContentSize = false) : base(id, x, y, z, width + (adjustToContentSize ? (ninepatchData.InsetLeft + ninepatchData.InsetRight) : 0), height + (adjustToContentSize ? (ninepatchData.InsetTop + ninepatchData.InsetBottom) : 0), 1, false)
        {
            _adjustToContentSize = adjustToContentSize;
            _ninepatchData = ninepatchData;

            // Create the inner content
            _contentItem = new NinepatchContentItem(id + "-content", x, y, z, width, height);
            // Calls the base method because the override below forwards children into
            // _contentItem, which would put the content item inside itself.
            base.AddChildComponent(_contentItem);

            // Update
            UpdateGeometry(0);
        }

        public override void UpdateGeometry(int elapsedMilliseconds = 0)
        {
            Quads.Clear();

            // Adjust the Quad from the InsetData properties
            int centralPartWidth = Width - (_ninepatchData.SourceInsetLeft + _ninepatchData.SourceInsetRight);
            // Example: Width 100 and Height 20 with source insets of 4 left and right and 3 top
            // and bottom give a 92 by 14 stretched centre. Rows stack with Y growing upward: the
            // row built from the top textures starts at Y + 3 + 14 = Y + 17, and the row built
            // from the bottom textures sits at Y.
            int centralPartHeight = Height - (_ninepatchData.SourceInsetTop + _ninepatchData.SourceInsetBottom);

            // Begin at the bottom
            int topY = Y + _ninepatchData.SourceInsetBottom + centralPartHeight;

            // Bottom left
            _topLeftSprite = new Quad(X, topY, Z, _ninepatchData.TopLeftTexture);

            // Bottom middle
            _topSprite = new Quad(X + _ninepatchData.SourceInsetLeft, topY, Z, centralPartWidth, _ninepatchData.SourceInsetTop, _ninepatchData.TopTexture, Color.White);

            // Bottom right
            _topRightSprite = new Quad(X + _ninepatchData.SourceInsetLeft + centralPartWidth, topY, Z, _ninepatchData.TopRightTexture);

            // Center left
            _centerLeftSprite = new Quad(X, topY - centralPartHeight, Z, _ninepatchData.SourceInsetLeft, centralPartHeight, _ninepatchData.CenterLeftTexture, Color.White);

            // Center middle
            _centerSprite = new Quad(X + _ninepatchData.SourceInsetLeft, topY - centralPartHeight, Z, centralPartWidth, centralPartHeight, _ninepatchData.CenterTexture, Color.White);

            // Center right
            _centerRightSprite = new Quad(X + _ninepatchData.SourceInsetLeft + centralPartWidth, topY - centralPartHeight, Z, _ninepatchData.SourceInsetRight, centralPartHeight, _ninepatchData.CenterRightTexture, Color.White);

            // Top left
            _bottomLeftSprite = new Quad(X, topY - centralPartHeight - _ninepatchData.SourceInsetBottom, Z, _ninepatchData.BottomLeftTexture);

            // Top middle
            _bottomSprite = new Quad(X + _ninepatchData.SourceInsetLeft, topY - centralPartHeight - _ninepatchData.SourceInsetBottom, Z, centralPartWidth, _ninepatchData.SourceInsetBottom, _ninepatchData.BottomTexture, Color.White);

            // Top right
            _bottomRightSprite = new Quad(X + _ninepatchData.SourceInsetLeft + centralPartWidth, topY - centralPartHeight - _ninepatchData.SourceInsetBottom, Z, _ninepatchData.BottomRightTexture);

            // The list is rebuilt in a fixed order: top row, centre row, bottom row, each from
            // left to right.
            Quads.Add(_topLeftSprite);
            Quads.Add(_topSprite);
            Quads.Add(_topRightSprite);
            Quads.Add(_centerLeftSprite);
            Quads.Add(_centerSprite);
            Quads.Add(_centerRightSprite);
            Quads.Add(_bottomLeftSprite);
            Quads.Add(_bottomSprite);
            Quads.Add(_bottomRightSprite);

            // Update content item
            _contentItem.X = _ninepatchData.InsetLeft;
            // The content item uses the content insets, which are separate from the source insets
            // that size the border quads.
            _contentItem.Y = _ninepatchData.InsetBottom;
            _contentItem.Width = Width - (_ninepatchData.InsetLeft + _ninepatchData.InsetRight);
            _contentItem.Height = Height - (_ninepatchData.InsetTop + _ninepatchData.InsetBottom);

            base.UpdateGeometry(elapsedMilliseconds);
        }

        public override void UpdatePosition(int elapsedMilliseconds)
        {
            // After UpdateGeometry the bottom-left quad sits at (X, Y), so this difference is how
            // far the box has moved since then. Each quad is shifted by it instead of rebuilt,
            // which needs UpdateGeometry to have run first, as the constructor ensures.
            int xOffset = (int)(X - _bottomLeftSprite.X);
            int yOffset = (int)(Y - _bottomLeftSprite.Y);

            // Update quads
            for (int i = 0; i < Quads.Count; i++)
            {
                _tmpQuad = Quads[i];

                _tmpQuad.X += xOffset;
                _tmpQuad.Y += yOffset;

                // Recompute the vertices
                _tmpQuad.ComputeVerticesPosition();
            }

            base.UpdatePosition(elapsedMilliseconds);
        }

        /// <summary>
        /// The setters add the insets only with adjustToContentSize, so assigning 80 with insets of
        /// 4 + 4 stores 88. The getter returns the stored total.
        /// </summary>
        public override int Width { get => base.Width; set { value += (_adjustToContentSize ? (_ninepatchData.InsetLeft + _ninepatchData.InsetRight) : 0); base.Width = value; } }
        public override int Height { get => base.Height; set { value += (_adjustToContentSize ? (_ninepatchData.InsetTop + _ninepatchData.InsetBottom) : 0); base.Height = value; } }

        /// <summary>
        /// Child add and remove calls are forwarded to the content item, so children are placed
        /// inside the insets rather than over the border.
        /// </summary>
        public override bool AddChildComponent(UiItem childItem)
        {
            return _contentItem.AddChildComponent(childItem);
        }

        public override void RemoveAllChildComponent()
        {
            _contentItem.RemoveAllChildComponent();
        }

        public override bool RemoveChildComponent(UiItem childItem)
        {
            return _contentItem.RemoveChildComponent(childItem);
        }

        public override bool RemoveChildComponent(Predicate<UiItem> predicate)
        {
            return _contentItem.RemoveChildComponent(predicate);
        }

        public NinepatchData NinepatchData => _ninepatchData;

        public NinepatchContentItem ContentItem => _contentItem;

        public override TextureAtlas TextureAtlas => _ninepatchData.Texture.TextureAtlas;
    }
}
