/*
 * Declares an empty abstract class that has no members of its own.
 */
namespace game.util
{
    public abstract class EnumPseudo
    {
    }
}
