/*
 * Extends the actor pojo with life data: four scalar fields join ActorPojo's attributes under
 * one-letter keys, and the nested BehaviourPojo is stored as a complex type under "b". The keys a,
 * h, r and w differ from every ActorPojo key, and both levels' switches receive the same attrs.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class BeingPojo : ActorPojo
    {
        public BehaviourPojo Behaviour { get; set; }
        public bool Alive { get; set; }
        public int Health { get; set; }
        public float Resistance { get; set; }
        public string WalkingSound { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // 4 matches the Add calls, and base.GetAttrs supplies the twenty ActorPojo values.
            var c = new PojoSerializeAttributes(4, base.GetAttrs());
            c = c.Add("a", this.Alive);
            c = c.Add("h", this.Health);
            c = c.Add("r", this.Resistance);
            return c = c.Add("w", this.WalkingSound);
        }

        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            return new PojoSerializeComplexTypes(1, base.GetComplexTypes()).Add("b", this.Behaviour);
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "a":
                        this.Alive = PojoSerializeAttributes.GetBool(val);
                        break;
                    case "h":
                        this.Health = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "r":
                        this.Resistance = PojoSerializeAttributes.GetFloat(val);
                        break;
                    case "w":
                        this.WalkingSound = PojoSerializeAttributes.GetString(val);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Behaviour comes from the first object under "b". Without that key it stays null, just as
        /// Alive, Health and Resistance stay false and 0 when their keys are missing.
        /// </summary>
        public override void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            base.SetComplexTypes(complexs);
            complexs.Apply((id, type, serializables) =>
            {
                switch (id)
                {
                    case "b":
                        this.Behaviour = (BehaviourPojo)serializables[0];
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
