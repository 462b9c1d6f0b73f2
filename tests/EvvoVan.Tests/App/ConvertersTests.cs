/*
 * Checks two of the app's value converters through their Convert method: a decimal compared with a
 * limit given as text in the parameter, under the es-ES culture, and a list of validation messages
 * reduced to the message shown.
 */
using System.Globalization;
using EvvoVan.Converters;

namespace EvvoVan.Tests.App;

public class ConvertersTests
{
    [Fact]
    public void ImporteIsComparedWithTheParameterIncludingEquality()
    {
        var converter = new IsEqualOrGreaterThanConverter();
        var es = CultureInfo.GetCultureInfo("es-ES");

        // Zero against "0" gives true, so equality counts as passing; -0.01, just under the limit,
        // gives false.
        Assert.Equal(true, converter.Convert(0m, typeof(bool), "0", es));
        Assert.Equal(true, converter.Convert(1250.5m, typeof(bool), "0", es));
        Assert.Equal(false, converter.Convert(-0.01m, typeof(bool), "0", es));
    }

    [Fact]
    public void FirstErrorOfTheListIsShownAndNoneWhenEmpty()
    {
        var converter = new FirstValidationErrorConverter();

        Assert.Equal("Obligatorio", converter.Convert(new List<string> { "Obligatorio", "Formato" }, typeof(string), null, CultureInfo.InvariantCulture));
        // An empty list gives null, not an empty string.
        Assert.Null(converter.Convert(new List<string>(), typeof(string), null, CultureInfo.InvariantCulture));
    }
}
