using System;
using game.xml;

namespace game.light
{
    public class PulsingLightFx : LightFx
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(PulsingLightFx));

        private bool targetReached;

        private float currentIncrWidth;
        private float currentIncrHeight;

        private float totalIncrWidth;
        private float totalIncrHeight;
        private float linearIncrWidth;
        private float linearIncrHeight;

        // used to check if limit are reached
        private int linearWidthDirectionBefore;

        private int linearWidthDirectionAfter;
        private int linearHeightDirectionBefore;
        private int linearHeightDirectionAfter;

        // use to offset the target position
        private float thresholdWidth;

        private float thresholdHeight;

        // data loaded from xml
        private int offset1Width;

        private int offset1Height;
        private int offset2Width;
        private int offset2Height;
        private float speed;
        private bool smooth;
        private bool backAndForth;
        private int loop;
        /// <summary>
        /// The value starts false, so the first leg heads toward offset2.
        /// </summary>
        private bool direction; // true => back , false => forth

        private long timeBetweenFrame;
        private long elapsedTime;

        private int loopCount;

        public PulsingLightFx(Light light) : base(LightFxType.PULSE, light)
        {
        }

        /// <summary>
        /// Call once, after ImportAttributes. Init divides speed in place, so a second call undoes
        /// it (speed 20 becomes 5, then 20 again).
        /// </summary>
        public override void Init()
        {
            // convert speed to frame number
            speed = 100 / speed;

            // calculate the time interval between two update
            timeBetweenFrame = 1000 / Fps;

            // initialize variables
            totalIncrWidth = 0;
            totalIncrHeight = 0;

            // initialize threshold
            thresholdWidth = Math.Abs(offset2Width - offset1Width) / 100.0f;

            // cannot less than 1
            thresholdWidth = thresholdWidth < 1 ? 1 : thresholdWidth;


            // The snap threshold is 1% of the travel range, never under 1. Offsets 0 and 300 give
            // 3.
            thresholdHeight = Math.Abs(offset2Height - offset1Height) / 100.0f;

            // cannot less than 1
            thresholdHeight = thresholdHeight < 1 ? 1 : thresholdHeight;

            // initialize only for linear move
            if (!smooth)
            {
                // The totals start at 0, so the first leg is sized from offset2 alone. With
                // offset2 of 100 and speed 5, each frame adds 20.
                linearIncrWidth = Math.Abs(offset2Width / speed);
                linearIncrHeight = Math.Abs(offset2Height / speed);
            }

            // init loop count to 0
            loopCount = 0;
        }


        public override void Update(int elapsedMilliseconds)
        {
            if (On)
            {
                // frame
                elapsedTime += elapsedMilliseconds;
                if (elapsedTime >= timeBetweenFrame)
                {
                    // Only the remainder is carried over, so at most one step runs per Update.
                    // With a 33 ms interval and 70 ms elapsed, one step runs and 4 ms is kept.
                    elapsedTime %= timeBetweenFrame;

                    // A smooth move covers 1/speed of the remaining distance each frame, so it
                    // slows down near the target and needs the threshold to finish.
                    if (smooth)
                    {
                        // add to the current increment the distance between the target and the current
                        currentIncrWidth = ((direction ? offset1Width : offset2Width) - totalIncrWidth) / speed;
                        currentIncrHeight = ((direction ? offset1Height : offset2Height) - totalIncrHeight) / speed;

                        totalIncrWidth += currentIncrWidth;
                        totalIncrHeight += currentIncrHeight;

                        // check if target has been reached, calculated with offset
                        targetReached = Math.Abs((direction ? offset1Width : offset2Width) - totalIncrWidth) <=
                                        thresholdWidth &&
                                        Math.Abs((direction ? offset1Height : offset2Height) - totalIncrHeight) <=
                                        thresholdHeight;
                    }
                    else
                    {
                        // check before add to know in which direction we go for this frame
                        // -1 == target higher than current
                        // 1 == target < than current
                        linearWidthDirectionBefore = totalIncrWidth - (direction ? offset1Width : offset2Width) > 0
                            ? -1
                            : 1;
                        // The sign is taken before stepping so that an overshoot flips it. The
                        // target counts as reached on the frame that crosses it.
                        linearHeightDirectionBefore = totalIncrHeight - (direction ? offset1Height : offset2Height) > 0
                            ? -1
                            : 1;

                        currentIncrWidth = linearWidthDirectionBefore * linearIncrWidth;
                        currentIncrHeight = linearHeightDirectionBefore * linearIncrHeight;

                        totalIncrWidth += currentIncrWidth;
                        totalIncrHeight += currentIncrHeight;

                        // check after add to know in which direction we go for this frame
                        linearWidthDirectionAfter = totalIncrWidth - (direction ? offset1Width : offset2Width) > 0
                            ? -1
                            : 1;
                        linearHeightDirectionAfter = totalIncrHeight - (direction ? offset1Height : offset2Height) > 0
                            ? -1
                            : 1;

                        // check if target has been reached by comparing direction BEFORE AND AFTER
                        targetReached = linearWidthDirectionBefore != linearWidthDirectionAfter ||
                                        linearHeightDirectionBefore != linearHeightDirectionAfter;
                    }

                    // change direction
                    if (targetReached)
                    {
                        if (backAndForth)
                        {
                            // set to the exact target
                            currentIncrWidth = (direction ? offset1Width : offset2Width) - (totalIncrWidth - currentIncrWidth);
                            currentIncrHeight = (direction ? offset1Height : offset2Height) - (totalIncrHeight - currentIncrHeight);
                            totalIncrWidth = direction ? offset1Width : offset2Width;
                            totalIncrHeight = direction ? offset1Height : offset2Height;
                            // change direction
                            direction = !direction;
                        }
                        else
                        {
                            // correct to get back to start
                            currentIncrWidth = offset1Width - (totalIncrWidth - currentIncrWidth);
                            // Without backAndForth, the total jumps back to offset1. currentIncr
                            // becomes the negative jump, so the light snaps back to its start
                            // size.
                            currentIncrHeight = offset1Height - (totalIncrHeight - currentIncrHeight);
                            totalIncrWidth = offset1Width;
                            totalIncrHeight = offset1Height;
                        }

                        // when changing direction we change the target, so the distance to reach also , for linear move, we need to adjust the speed
                        if (!smooth)
                        {
                            // After the first leg, each leg spans the full offset1 to offset2
                            // range, so the step size is recomputed from that range.
                            linearIncrWidth = Math.Abs((offset2Width - offset1Width) / speed);
                            linearIncrHeight = Math.Abs((offset2Height - offset1Height) / speed);
                        }

                        // one loop done
                        loopCount++;

                        // check if limit has been reached (-1 means unlimited)
                        if (loop != -1 && loopCount == loop)
                        {
                            // disable
                            On = false;
                        }
                    }

                    // y is on the other side, but the increment calculation is the same
                    Light.Width = Light.Width + currentIncrWidth;
                    // Width and height change by the delta, not by the total. The totals are
                    // offsets from the light's size when the effect started.
                    Light.Height = Light.Height + currentIncrHeight;
                    Light.UpdateQuadPosition();
                }
            }
        }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            offset1Width = node.GetIntAttribute("offset_1_width");
            offset1Height = node.GetIntAttribute("offset_1_height");

            offset2Width = node.GetIntAttribute("offset_2_width");
            offset2Height = node.GetIntAttribute("offset_2_height");

            speed = node.GetFloatAttribute("speed");

            // Any move value other than exactly "smooth" gives a linear move.
            smooth = "smooth" == node.GetAttribute("move");
            // A value of -1 repeats forever. The count is increased before the check, so a value
            // of 0 never matches either.
            loop = node.GetIntAttribute("loop");

            backAndForth = node.GetBoolAttribute("backforth");
        }

        #region getter/setter

        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        public bool Smooth
        {
            get { return smooth; }
            set { smooth = value; }
        }

        public bool BackAndForth
        {
            get { return backAndForth; }
            set { backAndForth = value; }
        }

        public int Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        #endregion
    }
}
