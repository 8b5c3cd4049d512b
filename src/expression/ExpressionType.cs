/*
 * A fixed set of expression icons, each identified by its texture name, with a lookup that turns
 * short names or texture names into the shared instances. The constructor is private, so only the
 * static fields exist and instances can be compared by reference.
 */
using game.util;

namespace game.expression
{
    public class ExpressionType : EnumPseudo
    {
        public static ExpressionType HAND = new ExpressionType("icon_hand");
        public static ExpressionType EYE = new ExpressionType("icon_eye");
        public static ExpressionType CHAT = new ExpressionType("icon_chat");
        public static ExpressionType SURPRISE = new ExpressionType("icon_surprise");
        public static ExpressionType QUESTION = new ExpressionType("icon_question");
        public static ExpressionType NO_EXPRESSION = new ExpressionType("icon_no_expression");
        public static ExpressionType HIT = new ExpressionType("icon_hit_effect");
        /// <summary>
        /// HIT is not in this list, so code that enumerates Values won't see it, even though Get
        /// can return it.
        /// </summary>
        public static ExpressionType[] Values = new[] {HAND, EYE, CHAT, SURPRISE, QUESTION, NO_EXPRESSION};

        public readonly string TextureName;

        private ExpressionType(string textureName)
        {
            TextureName = textureName;
        }

        public static ExpressionType Get(string name)
        {
            // Null or empty input gives NO_EXPRESSION rather than null.
            if (string.IsNullOrEmpty(name))
            {
                return NO_EXPRESSION;
            }

            // Matching ignores case: "Icon_Eye" becomes "icon_eye" and returns EYE.
            name = name.ToLowerInvariant();
            switch (name)
            {
                case "hand":
                case "icon_hand":
                    return HAND;
                case "eye":
                case "icon_eye":
                    return EYE;
                case "chat":
                case "icon_chat":
                    return CHAT;
                case "surprise":
                case "icon_surprise":
                    return SURPRISE;
                case "question":
                case "icon_question":
                    return QUESTION;
                case "no_expression":
                case "icon_no_expression":
                    return NO_EXPRESSION;
                case "hit":
                case "icon_hit_effect":
                    return HIT;
            }

            // Any unknown name also falls back to NO_EXPRESSION.
            return NO_EXPRESSION;
        }

        /// <summary>
        /// Returns the texture name, and Get accepts every texture name, so Get(x.ToString()) gives
        /// back x for each instance.
        /// </summary>
        public override string ToString()
        {
            return TextureName;
        }
    }
}
