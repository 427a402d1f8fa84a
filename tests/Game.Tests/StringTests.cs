/*
 * Tests loading a language's string table. writeStrings builds a string file from key and value
 * pairs. The test writes English and German resources under a temporary root and adds extra folder
 * files. It checks fallback, parameter substitution, escapes, colouring and counting, and that an
 * extra file clashing with a resource key throws. The root is restored afterwards.
 */
using System;
using System.IO;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StringTests
    {
        /// <summary>
        /// Writes a file in StringList's format: one &lt;string id="key"&gt;value&lt;/string&gt; per pair.
        /// </summary>
        internal static void writeStrings(string path, params string[] keyValues)
        {
            string xml = "<strings>\n";
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                // Pairs are read two at a time, so an odd number of arguments throws at
                // keyValues[i + 1].
                xml += "  <string id=\"" + keyValues[i] + "\">" + keyValues[i + 1] + "</string>\n";
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xml + "</strings>\n");
        }

        [Fact]
        public void LanguageLoadsWithEnglishFallbackExtraFoldersAndParameters()
        {
            EngineHost.reset();
            // Restored in the finally block so other tests see the real resources.
            string oldRoot = Resources.RootPath;
            using (var home = new TempHome())
            {
                Resources.RootPath = home.Root;
                string extra = Path.Combine(home.Root, "Extra");
                writeStrings(Path.Combine(home.Root, "Strings/en/main.xml"), "greet", "Hello (1)", "only_en", "Only English", "tip_0", "a", "tip_1", "b", "tip_3", "d");
                writeStrings(Path.Combine(home.Root, "Strings/de/main.xml"), "greet", "Hallo (1) und (1)", "pair", "(1) gegen (2)", "lines", "\n   eins(n)zwei\n  ");
                writeStrings(Path.Combine(extra, "de_mod.lng.xml"), "mod", "Mod");
                // The de_ file's "mod" wins over the en_ file's, while mod_en comes only from
                // English.
                writeStrings(Path.Combine(extra, "en_mod.lng.xml"), "mod_en", "Mod English", "mod", "Mod (en)");
                File.WriteAllText(Path.Combine(extra, "other.xml"), "not read");
                try
                {
                    // English keys German lacks are counted: only_en and the three tips.
                    Assert.Equal(4, StringList.loadLanguage("de", new[] { extra }));
                    // Every "(1)" in the text is replaced by the first parameter.
                    Assert.Equal("Hallo Welt und Welt", StringList.get("greet", "Welt"));
                    Assert.Equal("Only English", StringList.get("only_en"));
                    Assert.Equal("Mod", StringList.get("mod"));
                    Assert.Equal("Mod English", StringList.get("mod_en"));
                    // Surrounding whitespace is trimmed and "(n)" becomes a newline.
                    Assert.Equal("eins\nzwei", StringList.get("lines"));
                    // A missing key gives its name in brackets.
                    Assert.Equal("[nope]", StringList.get("nope", "x"));
                    Assert.Equal("A gegen B", StringList.get("pair", "A", "B"));
                    // A trailing colour wraps each parameter in a color tag.
                    Assert.Equal("<color=#FF0000FF>A</color> gegen <color=#FF0000FF>B</color>", StringList.get("pair", "A", "B", Color.red));
                    // tip_0 and tip_1 give 2; tip_3 is not counted after the gap at tip_2.
                    Assert.Equal(2, StringList.getStringCount("tip"));

                    // An extra file may not redefine a key the resources already have.
                    writeStrings(Path.Combine(extra, "de_clash.lng.xml"), "greet", "Servus");
                    Exception error = Assert.Throws<Exception>(() => StringList.loadLanguage("de", new[] { extra }));
                    Assert.Contains("greet", error.Message);
                }
                finally
                {
                    Resources.RootPath = oldRoot;
                }
            }
        }
    }
}
