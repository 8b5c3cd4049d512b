/*
 * Holds one parsed bundle file's texts, keyed by text key.
 */
using System.Collections.Generic;

namespace game.text;

public class TextBundle : Dictionary<string, string>
{
}
