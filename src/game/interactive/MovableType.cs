/*
 * Six fixed movability levels, NONE through HIGH, with weight and momentum both equal to their
 * rank from 0 to 5. Get maps a case-insensitive name to one of them.
 */
namespace game.interactive {
    public class MovableType : util.EnumPseudo {

        public static MovableType NONE = new MovableType("none", 0);
        public static MovableType LIGHT = new MovableType("light", 1);
        public static MovableType LIGHTMEDIUM = new MovableType("lightmedium", 2);
        public static MovableType MEDIUM = new MovableType("medium", 3);
        public static MovableType MEDIUMHIGH = new MovableType("mediumhigh", 4);
        public static MovableType HIGH = new MovableType("high", 5);

        /// <summary>
        /// Listed in ascending weight order, matching the ranks 0 to 5.
        /// </summary>
        public static MovableType[] Values = new MovableType[] { NONE, LIGHT, LIGHTMEDIUM, MEDIUM, MEDIUMHIGH, HIGH };

        public string Name;
        public float Weight;
        public float Momentum;

        /// <summary>
        /// The two-argument form sets momentum equal to weight, which all six levels use.
        /// </summary>
        private MovableType(string name, int weight) : this(name, weight, weight) {
        }

        private MovableType(string name, int weight, int momentum) {
            Name = name;
            Weight = weight;
            Momentum = momentum;
        }

        /// <summary>
        /// "Medium" maps to MEDIUM, and an unknown name such as "heavy" maps to NONE. A null name
        /// throws NullReferenceException from ToLowerInvariant.
        /// </summary>
        public static MovableType Get(string name) {
            name = name.ToLowerInvariant();
            switch (name) {
                case "none" : return NONE;
                case "light" : return LIGHT;
                case "lightmedium" : return LIGHTMEDIUM;
                case "medium" : return MEDIUM;
                case "mediumhigh" : return MEDIUMHIGH;
                case "high" : return HIGH;
            }
            return NONE;
        }

        public override string ToString() {
            return Name;
        }
    }
}
