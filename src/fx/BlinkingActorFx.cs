/*
 * Makes an actor blink by setting its visibility from an on/off pattern, moving one step each
 * frame interval. ImportAttributes reads the pattern, speed, loop limit and back-and-forth flag
 * from XML. Init rescales whatever speed holds and resets the cursor, so it should run after the
 * import. Update then walks the pattern and switches the effect off once the step count reaches
 * the limit.
 */
namespace game.fx {
    using game.logger;
    using game.xml;

    public class BlinkingActorFx : LoopActorFx {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BlinkingActorFx));
        private bool[] _blinks;
        private int _index;

        public BlinkingActorFx(game.actor.Actor actor) : base(ActorFxType.BLINK, actor) {
        }

        public override void Init() {
            speed = 100f / speed;
            timeBetweenFrame = 1000L / Fps;

            _index = -1;
            loopCount = 0;
            direction = true;
        }

        public override void Update(int elapsedMilliseconds) {
            base.Update(elapsedMilliseconds);
            if (On && _blinks != null) {
                elapsedTime += elapsedMilliseconds;
                if (elapsedTime >= timeBetweenFrame) {
                    // Keeps the leftover time, but a long frame still advances only one step.
                    elapsedTime %= timeBetweenFrame;

                    if (direction) {
                        _index++;
                        if (_index >= _blinks.Length) {
                            // At the end of the pattern, back-and-forth mode reverses and repeats
                            // the last entry; for length 3 the order is 0,1,2,2,1,0,0,1.
                            if (backAndForth) {
                                direction = !direction;
                                _index = _blinks.Length - 1;
                            } else {
                                _index = 0;
                            }
                        }
                    } else {
                        _index--;
                        if (_index < 0) {
                            if (backAndForth) {
                                direction = !direction;
                                _index++;
                            } else {
                                _index = _blinks.Length - 1;
                            }
                        }
                    }

                    // This counts single steps, not full passes; a loop of 0 never matches after
                    // the increment, so it behaves like -1.
                    loopCount++;
                    onLoopCallback?.Invoke();

                    if (loop != -1 && loopCount == loop) {
                        On = false;
                        onLoopEndCallback?.Invoke();
                    }

                    // Applied even on the step that switches the effect off.
                    Actor.Visible = _blinks[_index];
                }
            }
        }

        public override void ImportAttributes(Xmlnode node) {
            base.ImportAttributes(node);

            string blinkNode = node.GetAttribute("blinks", "");
            if (blinkNode.Length > 0) {
                string[] blinksStr = blinkNode.Split('-');
                _blinks = new bool[blinksStr.Length];
                for (int i = 0; i < blinksStr.Length; i++) {
                    // "1-0-1" gives visible, hidden, visible; any token other than "1" means
                    // hidden.
                    _blinks[i] = "1" == blinksStr[i];
                }
            }

            speed = node.GetFloatAttribute("speed", 0);
            loop = node.GetIntAttribute("loop", 0);
            backAndForth = node.GetBoolAttribute("backforth", false);
        }
    }
}
