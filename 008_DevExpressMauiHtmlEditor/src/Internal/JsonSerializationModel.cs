/*
 * Sets up the System.Text.Json options used for the editor script and the converters they
 * register. These write colors as HTML strings, doubles as invariant-culture strings, and
 * hyperlinks as write-only objects. Instance is built once in the static constructor, and
 * CreateDefaultOptions builds a fresh set that can carry extra converters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class ColorJsonConverter : JsonConverter<Color> {
        public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
            // A number, object or other non-string token is skipped whole and reads as Transparent
            // instead of failing.
            if (reader.TokenType != JsonTokenType.String) {
                reader.Skip();
                return Colors.Transparent;
            }
            return ColorConvert.FromHtml(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options) {
            writer.WriteStringValue(ColorConvert.ToHtml(value));
        }
    }

    public static class JsonDefaultOptions {
        public static JsonSerializerOptions Instance { get; }

        static JsonDefaultOptions() {
            Instance = CreateDefaultOptions();
        }

        public static JsonSerializerOptions CreateDefaultOptions(params JsonConverter[] args) {
            // Nulls are omitted on write, and property names match case-insensitively on read.
            // Enums travel as camelCase names, but integer values are still accepted. JSON nested
            // deeper than 32 levels fails.
            var options = new JsonSerializerOptions {
                MaxDepth = 32,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Converters = {
                    new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true),
                    new ColorJsonConverter(),
                    new JsonDoubleConverter(),
                    new JsonHyperlinkInfoConverter()
                }
            };
            // Extra converters are appended after the built-in ones. Because the first matching
            // converter is used, they cannot override handling of Color, double, HyperlinkInfo or
            // enums.
            foreach (var arg in args) {
                options.Converters.Add(arg);
            }
            return options;
        }
    }

    /// <summary>
    /// Doubles are exchanged as strings. Writing uses the invariant culture, so 1.5 becomes
    /// "1.5" in any locale. A non-string token reads as 0.
    /// </summary>
    public class JsonDoubleConverter : JsonConverter<double> {
        public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
            if (reader.TokenType != JsonTokenType.String) {
                reader.Skip();
                return 0;
            }
            // Parsing also uses the invariant culture, so it mirrors Write under any current
            // culture.
            return double.Parse(reader.GetString(), CultureInfo.InvariantCulture);
        }

        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options) {
            writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class JsonHyperlinkInfoConverter : JsonConverter<HyperlinkInfo> {
        public override HyperlinkInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
            // Reading always skips the value and yields null, so a HyperlinkInfo cannot be
            // deserialized with these options.
            reader.Skip();
            return null;
        }

        public override void Write(Utf8JsonWriter writer, HyperlinkInfo value, JsonSerializerOptions options) {
            writer.WriteStartObject();
            // Each newline becomes a backslash followed by n, and the writer then escapes that
            // backslash, so "a\nb" reaches the reader as the four characters a, \, n, b. A null
            // Text or Url is written as JSON null.
            writer.WriteString("text", value.Text?.Replace("\n", "\\n"));
            writer.WriteString("url", value.Url);
            writer.WriteEndObject();
        }
    }
}
