/*
 * Checks that Lang texts switch with the static Lang.Culture and that every public static string
 * property gives a non-empty text in both cultures.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using LanguagesLibrary.Properties.Langs;
using Xunit;

public class LangTests
{
    [Fact]
    public void TextsFollowTheCultureAndEveryKeyAnswers()
    {
        Lang.Culture = new CultureInfo("ru");
        Assert.Equal("Закрыть", Lang.close);
        Lang.Culture = new CultureInfo("en");
        Assert.Equal("Close", Lang.close);
        Assert.Equal("str_001", Lang.str_001); // no English entry: the neutral value

        var keys = typeof(Lang).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();
        // Adding or removing a resource key changes this count, so the test must be updated with
        // it.
        Assert.Equal(178, keys.Count);
        foreach (var culture in new[] { "ru", "en" })
        {
            Lang.Culture = new CultureInfo(culture);
            Assert.All(keys, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), culture + " " + p.Name));
        }
        // Culture is static, so it is cleared here to keep later tests from running under English.
        Lang.Culture = null;
    }
}
