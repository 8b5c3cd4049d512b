/*
 * Saves an array of target paths as the single attribute "t" and restores it by splitting the
 * stored string.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkPathPojo : WalkPojo
    {
        public string[] TargetPaths { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            return new PojoSerializeAttributes(1, base.GetAttrs()).Add("t", TargetPaths);
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    // Splits on '█', so "a█b" gives two paths, and no path may contain that
                    // character.
                    case "t": TargetPaths = val.Split('█'); break;
                }
            });
        }
    }
}
