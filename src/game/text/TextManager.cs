/*
 * Loads key=value text bundles from the content string folder and resolves display text through
 * localized, fallback and English bundles. InitBundles finds bundle names from the English files
 * and fills the three lists through GetTextBundle, which parses each file once and caches it by
 * locale and bundle name. GetText reloads when the settings locale changes and searches the lists
 * in order. It then expands $variable, $inventory and $input placeholders using the persistence
 * and input singletons. GetKeys exposes every key seen in any parsed file, and a generator method
 * writes achievement strings for a fixed set of locales into a text file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using game.common;
using game.input;
using game.logger;
using game.persistence;
using game.setting;
using game.util;
using Microsoft.Xna.Framework;

namespace game.text;

public class TextManager
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TextManager));
    
    /// <summary>
    /// Placeholder openers searched for in GetText; each one runs up to the next closing brace, for
    /// example "$inventory{coin}".
    /// </summary>
    private static readonly String Input = "$input{";
    private static readonly String Variable = "$variable{";
    private static readonly String Inventory = "$inventory{";
    private static readonly String Move = "MOVE";

    /// <summary>
    /// Bundles for the current settings locale, one per discovered bundle name in file-listing
    /// order; GetText searches them first.
    /// </summary>
    private List<TextBundle> _localizedBundles;
    /// <summary>
    /// Bundles for the language part of a locale that has an underscore, such as "pt" for "pt_BR";
    /// GetText searches them second.
    /// </summary>
    private List<TextBundle> _fallbackBundles;
    /// <summary>
    /// English bundles, loaded on the first InitBundles and searched last.
    /// </summary>
    private List<TextBundle> _defaultBundles;

    /// <summary>
    /// Folder holding every "&lt;bundle&gt;_&lt;locale&gt;.properties" file; bundle discovery and
    /// file loading both build their paths from it.
    /// </summary>
    private readonly string _basePath = string.Format("{0}/string",SettingsGlobal.ContentDirectory);
    
    /// <summary>
    /// Every key parsed from any bundle file of any locale. GetTextBundle fills it and GetKeys
    /// reads it.
    /// </summary>
    private HashSet<string> _keys;
    /// <summary>
    /// Parsed bundles keyed by (locale, bundle name), kept for the life of the instance.
    /// </summary>
    private Dictionary<Tuple<string, string>, TextBundle> _bundlesCache;
    /// <summary>
    /// Starts empty, so the first InitBundles sees a different locale and loads the localized
    /// bundles; GetText compares it with the settings locale to decide when to reload.
    /// </summary>
    private string _currentLanguage = "";
    
    public static TextManager Instance => Lazy.Value;
    
    /// <summary>
    /// Lazy&lt;T&gt; in its default mode builds the single instance, thread-safely, on the first
    /// access to Instance.
    /// </summary>
    private static readonly Lazy<TextManager> Lazy = new(()=> new TextManager());

    private TextManager()
    {
        _bundlesCache = new Dictionary<Tuple<string, string>, TextBundle>();
        _keys = new HashSet<string>();
    }

    /// <summary>
    /// Finds bundle names and loads the default, localized and fallback lists. Each step works only
    /// when needed, so the method can run again after a locale change. A bundle that fails is
    /// logged and left out of its list.
    /// </summary>
    public void InitBundles()
    {
        Logger.Info("Initializing text bundles.");
            
        var bundles = new List<string>();
        try
        {
            Logger.Debug("Listing bundles files at {0}", _basePath);
            // If the folder can't be listed, the exception is logged and bundles stays empty, so
            // every list is built empty.
            var files = Directory.GetFiles(_basePath);
            foreach (var s in files)
            {
                Logger.Debug("- {0}", s);
                var split = Path.GetFileName(s);
                Logger.Debug("- filename : {0}", split);
                // Only English files define which bundles exist, so a bundle with no English file
                // is never loaded in any locale. For "Achievements_en.properties" the bundle name
                // is "Achievements".
                if (split.EndsWith("_en.properties"))
                {
                    bundles.Add(split.Replace("_en.properties",""));
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while trying to find bundles");
        }
        
        Logger.Info("Found {0} text bundles", bundles.Count);

        Logger.Info("Default english text bundles loading :");
        // Default bundles load only while the list is null, so later calls keep the first English
        // set.
        if (_defaultBundles == null)
        {
            _defaultBundles = new List<TextBundle>(bundles.Count);
            foreach (var bundle in bundles)
            {
                try
                {
                    _defaultBundles.Add(GetTextBundle("en", bundle));
                    Logger.Info("- {0}", bundle);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while initializing default bundles");
                }
            }
            Logger.Info("Default english text bundles loaded");
        }
        else
        {
            Logger.Info("Default english text bundles already loaded");
        }

        // if language is different reload localized bundles
        Logger.Info("Localized text bundles loading :");
        // The localized and fallback lists are rebuilt only when the settings locale differs from
        // the one last loaded. Because bundles are cached, returning to an earlier locale reuses
        // the parsed bundles.
        if (SettingsManager.Instance.Locale != _currentLanguage)
        {
            _currentLanguage = SettingsManager.Instance.Locale;
            _localizedBundles = new List<TextBundle>(bundles.Count);
            foreach (var bundle in bundles)
            {
                try
                {
                    _localizedBundles.Add(GetTextBundle(_currentLanguage, bundle));
                    Logger.Info("- User locale {0} text bundle {1} loaded", _currentLanguage, bundle);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while initializing localized bundles");
                }
            }

            // fallback
            Logger.Info("Localized fallback text bundles loading :");
            // The fallback locale is the text before the first underscore: "zh_TW" gives "zh",
            // while "fr" has no underscore and gets no fallback load.
            var idx = _currentLanguage.IndexOf("_", StringComparison.Ordinal);
            if (idx != -1)
            {
                var fallbackLocale = _currentLanguage.Substring(0, idx);
                Logger.Info(" - Fallback locale is {0}", fallbackLocale);
                _fallbackBundles = new List<TextBundle>(bundles.Count);
                foreach (var bundle in bundles)
                {
                    try
                    {
                        _fallbackBundles.Add(GetTextBundle(fallbackLocale, bundle));
                        Logger.Info("- User fallback locale {0} text bundle {1} loaded", fallbackLocale, bundle);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while initializing localized fallback bundles");
                    }
                }
            }
            else
            {
                Logger.Info("No localization fallback this locale");
                return;
            }
        }
        else
        {
            Logger.Info("Localized text bundles and fallback already loaded");
        }
    }

    /// <summary>
    /// Returns the bundle for one locale and bundle name. The first request reads
    /// "&lt;bundle&gt;_&lt;locale&gt;.properties" and later requests get the cached instance, so
    /// the result is never null.
    /// </summary>
    private TextBundle GetTextBundle(string locale, string bundleName)
    {
        Logger.Info("Getting bundle {0} with locale {1}", bundleName, locale);
        var key = new Tuple<string, string>(locale, bundleName);
        if (!_bundlesCache.TryGetValue(key, out var tb))
        {
            Logger.Info(" - creating bundle");
            tb = new TextBundle();
            // The bundle is cached before its file is read. A missing or failing file therefore
            // leaves an empty or partial bundle that is reused, and the file is not read again.
            _bundlesCache.Add(key, tb);
            var filePath = Path.Combine(_basePath,string.Format("{0}_{1}.properties",bundleName,locale));

            if (FileUtil.FileExists(filePath))
            {
                try
                {
                    // TitleContainer opens the file as a MonoGame content stream, and the reader
                    // disposes it when the block ends.
                    using (var sr =
                           new StreamReader(TitleContainer.OpenStream(filePath)))
                    {
                        while (sr.Peek() >= 0)
                        {
                            // A literal backslash followed by n in the file becomes a real line
                            // break here, before the line is split.
                            var s = sr.ReadLine()?.Replace("\\n", Environment.NewLine);
                            if (s != null)
                            {
                                // The line splits at the first '=', so "greet=a=b" gives key
                                // "greet" and text "a=b". Lines without '=' are skipped, and
                                // nothing is trimmed, so spaces around '=' stay in the key and the
                                // text.
                                var idx = s.IndexOf("=", StringComparison.Ordinal);
                                if (idx != -1)
                                {
                                    try
                                    {
                                        var textKey = s.Substring(0, idx);
                                        var text = s.Substring(idx + 1);
                                        // Dictionary.Add throws on a duplicate key; the catch logs
                                        // it and keeps the first value from the file.
                                        tb.Add(textKey, text);
                                        // Keys are recorded for every parsed locale, including
                                        // ones read only by the generator method.
                                        _keys.Add(textKey);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Warn(e, "Error while getting bundle line {0}", s);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    Logger.Info(" - created bundle of {0} lines", tb.Count);
                }
                catch (Exception e)
                {
                    // A read failure here keeps the lines already added in the cached bundle.
                    Logger.Error(e, "Error while parsing bundle");
                }
            }
            else
            {
                Logger.Info(" - bundle not found at path {0}", filePath);
            }
        }
        else
        {
            Logger.Info(" - bundle in cache");
        }
        return tb;
    }

    /// <summary>
    /// Resolves a key to display text by searching the localized, then fallback, then English
    /// bundles. On a miss it throws KeyNotFoundException when asked to. Otherwise it uses
    /// defaultText, or the key itself when defaultText is null. Unless raw is set, placeholders are
    /// then expanded.
    /// </summary>
    public string GetText(string name, string defaultText = null,  bool throwExIfNotFound = false, bool raw = false)
    {
        if (LogManager.IsTrace)
        {
            Logger.Trace("Looking for text with key '{0}', defaulting to '{1}' if not found", name, defaultText ?? name);
        }
        // A locale change in settings reloads the lists before the lookup.
        if (SettingsManager.Instance.Locale != _currentLanguage)
        {
            InitBundles();
        }
        var result = name;

        var find = false;
        // Within each list, the first bundle that holds the key wins, in file-listing order.
        foreach (var textBundle in _localizedBundles)
        {
            // TryGetValue sets result to null on a miss; the not-found branch below replaces it,
            // so result is non-null from there on.
            find = textBundle.TryGetValue(name, out result);
            if (find)
            {
                break;
            }
        }

        if (!find && _fallbackBundles != null && _fallbackBundles.Count > 0)
        {
            Logger.Debug("text not found in localized bundles - looking in fallback bundles");
            foreach (var textBundle in _fallbackBundles)
            {
                find = textBundle.TryGetValue(name, out result);
                if (find)
                {
                    break;
                }
            }
        }
        
        if (!find)
        {
            Logger.Debug("text not found in localized and fallback bundles - looking in default bundles");
            foreach (var textBundle in _defaultBundles)
            {
                find = textBundle.TryGetValue(name, out result);
                if (find)
                {
                    break;
                }
            }
        }
        
        if (!find)
        {
            if (throwExIfNotFound)
            {
                throw new KeyNotFoundException();
            }

            if (defaultText == null)
            {
                Logger.Debug("text not found, default is null, using key - {0}", name);
                result = name;
            }
            else
            {
                Logger.Debug("text not found, using default - {0}", defaultText);
                result = defaultText;
            }
        }

        // Each loop replaces the first remaining placeholder of its kind, together with any
        // identical copies, until none remain. A placeholder without a closing brace makes
        // Substring throw, and that error is logged and ends the loop.
        if (!raw)
        {
            // Variable management
            while (result.Contains(Variable))
            {
                string replacement;
                try
                {
                    var start = result.IndexOf(Variable, StringComparison.Ordinal);
                    var end = result.IndexOf("}", start, StringComparison.Ordinal);

                    // The name lies between the opener and the first '}' after it. For "Hi
                    // $variable{hero}!", start is 3 and the opener is 10 characters, so the name
                    // runs from 13 up to the brace at 17, giving "hero".
                    var variableName = result.Substring(start + Variable.Length, end - (start + Variable.Length));
                    
                    var toReplace = Variable + variableName + "}";

                    // An unknown variable falls back to its own name. Either value is then looked
                    // up as a text key, so a stored value of "item.sword" shows that key's
                    // resolved text.
                    replacement = variableName;
                    if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist(variableName))
                    {
                        replacement = PersistenceManager.Instance.VariablePersistenceManager.GetVarString(variableName);
                    }

                    // An empty stored value skips the lookup and simply deletes the placeholder.
                    if (!string.IsNullOrEmpty(replacement))
                    {
                        replacement = GetText(replacement);
                    }
                    result = result.Replace(toReplace, replacement);
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while trying to resolve dynamic variable text for key {0}", name);
                    break;
                }
            }

            // Inventory management
            while (result.Contains(Inventory))
            {
                try
                {
                    var start = result.IndexOf(Inventory, StringComparison.Ordinal);
                    var end = result.IndexOf("}", start, StringComparison.Ordinal);

                    var itemName = result.Substring(start + Inventory.Length, end - (start + Inventory.Length));
                    
                    var toReplace = Inventory + itemName + "}";
                    // The count goes in as a plain number: "$inventory{coin}" becomes "12" when
                    // GetItemCount returns 12.
                    var count = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(itemName);

                    result = result.Replace(toReplace, count.ToString());
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while trying to resolve dynamic variable text for key {0}", name);
                    break;
                }
            }

            // Input management
            while (result.Contains(Input))
            {
                try
                {
                    var start = result.IndexOf(Input, StringComparison.Ordinal);
                    var end = result.IndexOf("}", start, StringComparison.Ordinal);

                    var inputName = result.Substring(start + Input.Length, end - (start + Input.Length));
                    
                    var toReplace = Input + inputName + "}";
                    
                    // Binding names are lowercased before the lookup, so "$input{Jump}" and
                    // "$input{jump}" give the same text.
                    var inputBindingText = GetButtonBindingText(inputName);

                    result = result.Replace(toReplace, inputBindingText);
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while trying to resolve dynamic input text for key {0}", name);
                    break;
                }
            }
        }
        // This runs even for raw text, so every backslash is dropped from the result.
        result = result.Replace("\\", "");
        
        return result;
    }
    
    /// <summary>
    /// Returns a new set holding the keys from any bundle parsed so far that match the predicate;
    /// the stored set is not changed.
    /// </summary>
    public HashSet<string> GetKeys(Predicate<string> predicate)
    {
        var filteredKeys = new HashSet<string>();
        foreach (var key in _keys)
        {
            if (predicate.Invoke(key))
            {
                filteredKeys.Add(key);
            }
        }
        return filteredKeys;
    }

    /// <summary>
    /// With a gamepad, the binding text is used as a text key and translated, and an unknown key
    /// gives an empty string. Keyboard binding text is returned as given, without translation.
    /// </summary>
    private string GetButtonBindingText(string input)
    {
        string buttonBinding;
        if (GamepadManager.Instance.HasGamepad)
        {
            buttonBinding = GamepadManager.Instance.GetButtonBindingText(input.ToLowerInvariant());
        }
        else
        {
            return KeyboardManager.Instance.GetKeyBindingText(input.ToLowerInvariant());
        }
        
        return GetText(buttonBinding, "");
    }
    
    /// <summary>
    /// Builds LocalizedString elements for each id below and writes them to "WriteText.txt" in the
    /// working directory, replacing any earlier file.
    /// </summary>
    public void GenerateXboxAchievements()
    {
        string[] locales = {"en-US", "es-ES", "gl-ES", "fr-FR", "de-DE", "it-IT", "ru-RU", "ja-JP", "ko-KR", "uk-UA", "tr-TR", "pt-BR", "zh-CN", "zh-TW"};
        // This array pairs with locales by index, giving the bundle locale to read for the tag at
        // the same position; for example, "pt-BR" reads the "pt_BR" bundle. Both arrays must keep
        // the same length and order.
        string[] locales2 = {"en", "es", "gl", "fr", "de", "it", "ru", "ja", "ko", "uk", "tr", "pt_BR", "zh_CN", "zh_TW"};
        string[] ids = {"a69b0774-263a-4241-8b6d-7a05472f24ee",
            "af92b994-b969-420b-971a-4c518daa4e15",
            "8a7aabfe-6249-4df5-86d9-d0cef23afa67",
            "2137fc0d-e352-4b57-94c0-23a34ae8228f",
            "d4c3b20b-63a0-42a5-ab11-1b88644e544b",
            "d80122c6-a55f-4cea-a0eb-1817949b1984",
            "70934637-0be6-4b3e-a3b9-c6f61df5b51c",
            "a77e4718-13a4-4d66-93f8-316fd59e6306",
            "63a65df8-f710-4242-aa43-df3ba6310a47",
            "5c95322d-178d-4b85-9fa0-8e2b1dc85cdf",
            "f0b7b482-631a-43ed-8958-a203c9e2d568",
            "b4015108-baaf-4f84-95e5-6c57d099edfb",
            "47b043b8-7888-4f6e-9666-9cc1f75cb3f1",
            "2eda6b7d-37ed-4d82-99e5-b81d6dc9fdc2",
            "4401c1ea-59d1-4060-ad15-17a9c1f57021",
            "9d0709b5-dc7a-46f2-af4c-a457d952efba",
            "2b9a10c4-a655-485a-9c6e-e6b543d6a9c0",
            "0e32377f-5035-48a3-8296-9a0a96468425",
            "15e685cd-55b1-430d-8caf-99457c9ad8de",
            "2eb3ee74-b699-4625-920a-9ff5d93c3235",
            "938daca9-d621-4ef5-92d6-c90993f48907",
            "a5f5168c-1b0f-4d4a-a79b-648ccaff2be2",
            "67b844d9-b72b-43e8-8930-ed6e1d9f69aa",
            "b7f4cba0-e172-413e-8187-3a685dc9e482",
            "bf5a6f76-8060-4d74-a4f1-e5cf77bd8a77",
            "75b74b8a-6ac6-4e36-909f-1dff29463f7a",
            "a685eb16-77c6-4c68-a6c2-631f10065b30",
            "a84630bf-279e-4ca3-a364-d7a8726fd3b0",
            "9b69e5e1-b5b9-4b1b-85ea-6854a7402246",
            "b35a400e-d488-4d88-858a-4aeab1cf8df6",
            "63695bcc-a5d1-4d61-a09f-28447b09427a",
            "7eb4aa7c-4726-485e-90fc-c8a4982a7f0d",
            "702fb09f-b5b8-4198-883e-68a298a207b1",
            "d23ec18a-d338-4e14-90a2-c69c2a49ef65",
            "ce11615a-2543-4542-a6dc-218acbb0fab1",
            "7168b70d-b905-4fba-a2b1-b472d2c6987e",
            "ae783755-b378-4b57-ab34-73c461a7a3f4",
            "8a8cdad6-8807-4105-84dc-91023cba60c3",
            "9f4ea054-917d-41d0-9160-01d7e9d0a79c",
            "16b6d2ba-79c1-45a7-95bf-df57f52fd4e5",
            "6c16e931-0f00-45be-94a3-cb5585d9d900",
            "2d184533-de69-48fe-a2ac-045e5fd1f60f",
            "05182c02-2c2e-4028-aaa6-328bfc4fa86d",
            "653b6f18-0779-4c16-9c4b-36b1d14441f4",
            "a1ca5100-462a-4202-8cbb-14b965dd85ea",
            "31d9fc6e-68e6-41f6-8773-f05b51ed3fe4",
            "7a1dd07e-228f-4e24-800f-4b28fe034720",
            "b432fa18-9145-4d3d-9f5a-9125164687d5"};

        var sb = new StringBuilder();
        var i = 0;
        foreach (var id in ids)
        {
            // Keys come from the id's position written as two digits: the first id reads
            // "achievement_00.aname" and "achievement_00.desc", and the twelfth reads
            // "achievement_11".
            var name = string.Format("achievement_{0}.aname", i.ToString("00"));
            var description = string.Format("achievement_{0}.desc", i.ToString("00"));

            // Each id yields three elements: the name, the unlocked description and the locked
            // description. The last two are both filled from the same .desc key.
            sb.AppendFormat("<LocalizedString id=\"AchievementNameId_{0}\">", id);
            for (var locIdx = 0; locIdx < locales.Length; locIdx++)
            {
                var loc = locales[locIdx];
                // The bundle indexer throws KeyNotFoundException when a locale lacks the key, and
                // a missing file gives an empty bundle that fails the same way; either case ends
                // generation before the file is written.
                var bundle = GetTextBundle(locales2[locIdx], "Achievements");
                sb.AppendFormat("<Value locale=\"{0}\">{1}</Value>", loc , bundle[name]);
            }
            sb.Append("</LocalizedString>");
            
            sb.AppendFormat("<LocalizedString id=\"UnlockedDescriptionId_{0}\">", id);
            for (var locIdx = 0; locIdx < locales.Length; locIdx++)
            {
                var loc = locales[locIdx];
                var bundle = GetTextBundle(locales2[locIdx], "Achievements");
                sb.AppendFormat("<Value locale=\"{0}\">{1}</Value>", loc , bundle[description]);
            }
            sb.Append("</LocalizedString>");
            
            sb.AppendFormat("<LocalizedString id=\"LockedDescriptionId_{0}\">", id);
            for (var locIdx = 0; locIdx < locales.Length; locIdx++)
            {
                var loc = locales[locIdx];
                var bundle = GetTextBundle(locales2[locIdx], "Achievements");
                sb.AppendFormat("<Value locale=\"{0}\">{1}</Value>", loc , bundle[description]);
            }
            sb.Append("</LocalizedString>");
            i++;
        }

        File.WriteAllText("WriteText.txt", sb.ToString());
    }
}
