/*
 * Checks that the resources the program refers to are built into its assembly. Pack URIs come from
 * the static image dictionaries on DeviceBase plus a fixed list of others. Each is cut to its path
 * after the prefix, lowercased, and looked up among the keys of the .g.resources stream. Every
 * Properties.Resources string must also exist in each culture's own resource set. No text may hold
 * a {0} placeholder or an XAML line-break tag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using ConverterPC.device;
using Xunit;

namespace ConverterPC.Tests
{
    public class ResourceTests
    {
        private const string PackPrefix = "pack://application:,,,/Bramezo Converter Center;component/";

        /// <summary>
        /// Commands only locates the program assembly; any type from it would serve.
        /// </summary>
        private static readonly Assembly Program = typeof(Commands).Assembly;

        /// <summary>
        /// The names in the assembly's .g.resources, where WPF finds what pack URIs name
        /// </summary>
        private static HashSet<string> PackResources()
        {
            // GetManifestResourceStream returns null when the stream is absent, and the
            // ResourceReader constructor then throws.
            using (ResourceReader reader = new ResourceReader(Program.GetManifestResourceStream(Program.GetName().Name + ".g.resources")))
            {
                return new HashSet<string>(reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }

        [Fact]
        public void EveryPackUriTheProgramNamesIsShipped()
        {
            // Every public static field of type Dictionary<GamepadKeys, List<string>> is read, and
            // all URIs in all its lists are flattened into one sequence.
            IEnumerable<string> keyImages = typeof(DeviceBase).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(field => field.GetValue(null))
                .OfType<Dictionary<GamepadKeys, List<string>>>()
                .SelectMany(images => images.Values.SelectMany(pair => pair));
            string[] others =
            {
                PackPrefix + "images/controllers_xbox.png",
                PackPrefix + "images/controllers_ps.png",
                PackPrefix + "images/controllers_switch.png",
                PackPrefix + "images/background_config.png",
                PackPrefix + "images/background_config_nolink.png",
                PackPrefix + "images/wingman_off.png",
                PackPrefix + "statements/statement_en-US.rtf",
                PackPrefix + "statements/statement_zh-TW.rtf",
                PackPrefix + "statements/statement_ja-JP.rtf",
                PackPrefix + "statements/statement_ko-KR.rtf",
                PackPrefix + "Sample",
                PackPrefix + "images/splash.png"
            };

            HashSet<string> shipped = PackResources();
            // Keys in .g.resources are stored lowercased, so a URI naming
            // images/Controllers_PS.png would still match.
            List<string> missing = keyImages.Concat(others)
                .Select(uri => uri.Substring(PackPrefix.Length).ToLowerInvariant())
                .Where(resource => !shipped.Contains(resource))
                .ToList();

            // The count keeps the test from passing when reflection finds no dictionaries and
            // missing stays empty.
            Assert.True(keyImages.Count() > 100);
            Assert.Empty(missing);
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("zh-TW")]
        [InlineData("ja-JP")]
        [InlineData("ko-KR")]
        public void EveryTextIsTranslated(string cultureName)
        {
            CultureInfo culture = new CultureInfo(cultureName);
            // the culture's own texts, English only for en-US
            ResourceSet own = Properties.Resources.ResourceManager.GetResourceSet(
                cultureName == "en-US" ? CultureInfo.InvariantCulture : culture, true, false);

            // tryParents is false, so a missing text is not filled from the invariant English set;
            // a null own set makes every text count as untranslated.
            List<string> untranslated = typeof(Properties.Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.PropertyType == typeof(string))
                .Where(property => string.IsNullOrEmpty(own?.GetString(property.Name)))
                .Select(property => property.Name)
                .ToList();

            Assert.Empty(untranslated);
        }

        [Fact]
        public void TextsShowAsWritten()
        {
            foreach (string cultureName in new[] { "en-US", "zh-TW", "ja-JP", "ko-KR" })
            {
                // Here tryParents is true, so texts inherited from the invariant set are checked
                // too.
                CultureInfo culture = new CultureInfo(cultureName);
                // FileListViewModel.DeleteFile puts the name beside the text itself
                Assert.DoesNotContain("{0}", Properties.Resources.ResourceManager.GetString("Tip_DeleteFile", culture));
                // tooltips and message boxes show plain text, not XAML
                Assert.DoesNotContain(Properties.Resources.ResourceManager.GetResourceSet(culture, true, true).Cast<DictionaryEntry>(),
                    entry => entry.Value is string text && text.Contains("<LineBreak"));
            }
        }
    }
}
