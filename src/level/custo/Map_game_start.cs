/*
 * Stores a random secret code only when the "corvo_code" variable is absent. The number from
 * RandomUtil.Random(1000, 10_000) is saved as text in "corvo_code", with a spaced version in
 * "corvo_code_display". The elevator map turns each character of "corvo_code" into a button id for
 * its secret sequence.
 */
using System.Text;
using game.logger;
using game.persistence;
using game.util;

namespace game.level.custo;

public class Map_game_start : CustomMap
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Map_game_start));

    public Map_game_start()
    {
        // Init corvo code only if not exists
        if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist("corvo_code"))
        {
            // An existing code is kept, so repeated visits do not change it.
            Logger.Warn("Corvo code already generated");
            return;
        }

        // Generate random corvo code
        string? corvoCode = null;
        // Rerolls "2468", the same digits as the elevator's fixed 2, 4, 6, 8 sequence, so the two
        // never coincide.
        while (corvoCode == null || corvoCode == "2468")
        {
            int number = RandomUtil.Random(1000, 10_000);
            corvoCode = number.ToString();
        }

        PersistenceManager.Instance.VariablePersistenceManager.SetVariable("corvo_code", corvoCode);

        // Compute display
        var corvoCodeDisplayBuilder = new StringBuilder();
        // Each digit is prefixed with " - ", so "4172" becomes " - 4 - 1 - 7 - 2".
        foreach (var character in corvoCode)
        {
            corvoCodeDisplayBuilder.Append(" - ").Append(character);
        }

        PersistenceManager.Instance.VariablePersistenceManager.SetVariable("corvo_code_display",
            corvoCodeDisplayBuilder.ToString());

        Logger.Debug("Corvo code generated : {0}", corvoCode);
        Logger.Debug("Nice Corvo code display : {0}", corvoCodeDisplayBuilder.ToString());
    }
}
