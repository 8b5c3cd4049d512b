/*
 * Carries an actor's saved fields and converts them to and from a flat set of short-keyed
 * attributes. GetAttrs appends this class's twenty values onto the base class's attributes.
 * SetAttrs lets the base read its keys first, then maps each of this class's keys back onto a
 * property with the getter for that property's type. Each key, such as "id" or "tx", must be
 * spelled the same in both methods, or the saved value loads as the default.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using game.util;

namespace game.persistence.pojo
{
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ActorPojo : Pojo
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(ActorPojo));

        public string Id { get; set; }
        public string State { get; set; }
        public string MovableWeight { get; set; }
        public string MovableMomentum { get; set; }
        public int Solid { get; set; }
        public bool Opaque { get; set; }
        public bool Animated { get; set; }
        public string Icon { get; set; }
        public int TileX { get; set; }
        public int TileY { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public int XOrientation { get; set; }
        public int YOrientation { get; set; }
        public int WalkSpeed { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public string Texture { get; set; }
        public string TileLayer { get; set; }
        public string TileGrid { get; set; }

        /// <summary>
        /// Enabled defaults to true, so data without an "en" key loads as enabled; every other
        /// property keeps its type's default.
        /// </summary>
        public ActorPojo()
        {
            this.Enabled = true;
        }

        /// <summary>
        /// Returns Id, which is null until set or loaded.
        /// </summary>
        public override string ToString()
        {
            return Id;
        }

        /// <summary>
        /// The 20 passed in matches the number of Add calls below. Add returns the collection to
        /// continue with, so each result is reassigned. Renaming a key stops data written under the
        /// old key from loading into that property.
        /// </summary>
        public override PojoSerializeAttributes GetAttrs()
        {
            var c = new PojoSerializeAttributes(20, base.GetAttrs());
            c = c.Add("id", this.Id);
            c = c.Add("st", this.State);
            c = c.Add("mw", this.MovableWeight);
            c = c.Add("mm", this.MovableMomentum);
            c = c.Add("so", this.Solid);
            c = c.Add("op", this.Opaque);
            c = c.Add("an", this.Animated);
            c = c.Add("ic", this.Icon);
            c = c.Add("tx", this.TileX);
            c = c.Add("ty", this.TileY);
            c = c.Add("x", this.X);
            c = c.Add("y", this.Y);
            c = c.Add("ox", this.XOrientation);
            c = c.Add("oy", this.YOrientation);
            c = c.Add("ws", this.WalkSpeed);
            c = c.Add("vi", this.Visible);
            c = c.Add("en", this.Enabled);
            c = c.Add("te", this.Texture);
            c = c.Add("tl", this.TileLayer);
            return c = c.Add("tg", this.TileGrid);
        }

        /// <summary>
        /// The same attrs go to the base first. Keys this switch does not know fall to default and
        /// are ignored, so data with extra keys still loads.
        /// </summary>
        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            // Apply hands the lambda key and raw value pairs. Each case converts the value with
            // the getter matching the property's type: Solid uses GetInt and X and Y use GetFloat.
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "id":
                        this.Id = PojoSerializeAttributes.GetString(val);
                        break;
                    case "st":
                        this.State = PojoSerializeAttributes.GetString(val);
                        break;
                    case "mw":
                        this.MovableWeight = PojoSerializeAttributes.GetString(val);
                        break;
                    case "mm":
                        this.MovableMomentum = PojoSerializeAttributes.GetString(val);
                        break;
                    case "so":
                        this.Solid = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "op":
                        this.Opaque = PojoSerializeAttributes.GetBool(val);
                        break;
                    case "an":
                        this.Animated = PojoSerializeAttributes.GetBool(val);
                        break;
                    case "ic":
                        this.Icon = PojoSerializeAttributes.GetString(val);
                        break;
                    case "tx":
                        this.TileX = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "ty":
                        this.TileY = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "x":
                        this.X = PojoSerializeAttributes.GetFloat(val);
                        break;
                    case "y":
                        this.Y = PojoSerializeAttributes.GetFloat(val);
                        break;
                    case "ox":
                        this.XOrientation = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "oy":
                        this.YOrientation = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "ws":
                        this.WalkSpeed = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "vi":
                        this.Visible = PojoSerializeAttributes.GetBool(val);
                        break;
                    case "en":
                        this.Enabled = PojoSerializeAttributes.GetBool(val);
                        break;
                    case "te":
                        this.Texture = PojoSerializeAttributes.GetString(val);
                        break;
                    case "tl":
                        this.TileLayer = PojoSerializeAttributes.GetString(val);
                        break;
                    case "tg":
                        this.TileGrid = PojoSerializeAttributes.GetString(val);
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
