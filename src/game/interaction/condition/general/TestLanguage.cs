/*
 * Passes when the current locale setting equals the language attribute.
 */
using game.actor;
using game.setting;
using game.xml;
namespace game.interaction.condition.general
{
	public class TestLanguage : Condition
	{
		public string Language;

		public TestLanguage() : base(ConditionType.GENERAL_TEST_LANGUAGE)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			return SettingsManager.Instance.Locale == Language;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			// Lowercased at import, so "FR" matches a locale of "fr". The locale itself is
			// compared as stored.
			Language = node.GetAttribute("language").ToLowerInvariant();
		}
	}
}
