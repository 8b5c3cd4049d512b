/*
 * EmployeeBoxInitiation is a being whose moves are confined to a fixed box from 64 to 416 and kept
 * out of a fixed circle zone. The circle check is dropped once the persistent variable "damned" in
 * "Building" has a value. It also does no intersection processing.
 */
using game.persistence;
using game.util;
using game.zone;

namespace game.actor
{
    public class EmployeeBoxInitiation : BeingDefault
    {
        private static readonly Zone CIRCLE_ZONE;

        static EmployeeBoxInitiation()
        {
            // The circle zone is built once for all instances and positioned at offset 0, 0.
            CIRCLE_ZONE = new CircleZone(240, 240, 90, 90);
            CIRCLE_ZONE.UpdateCoordinates(0, 0);
        }

        public EmployeeBoxInitiation(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
        }

        protected override bool TestMove(float[] move)
        {
            float newMoveX = MathUtils.CeilSmart(move[0]);
            float newMoveY = MathUtils.CeilSmart(move[1]);

            Zone refZone = Zones[0];
            // Every bound is checked against the first zone after the move. With Left at 70, a
            // move of -8 gives 62, which is below 64, so the move is refused.
            if (refZone.Left + newMoveX < 64)
            {
                return false;
            }

            if (refZone.Right + newMoveX > 416)
            {
                return false;
            }

            if (refZone.Top + newMoveY > 416)
            {
                return false;
            }

            if (refZone.Bottom + newMoveY < 64)
            {
                return false;
            }

            // Once the persistent variable is set, any move inside the box is accepted.
            if (PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue("Building", "damned"))
            {
                return true;
            }

            return !CIRCLE_ZONE.IntersectZone(0, 0, refZone, newMoveX, newMoveY);
        }

        /// <summary>
        /// Left empty, so this being does no intersection processing.
        /// </summary>
        public override void UpdateIntersections()
        {
        }


    }


}
