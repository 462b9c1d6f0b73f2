/*
 * Maps tones 0 to 100 to colors of one hue and chroma. Each tone is computed on first request
 * through HCTColorModel and kept in a 101-slot array. A palette can also be built from a ready
 * 101-color array, which then serves as that cache.
 */
namespace DevExpress.Maui.Core {
    using System;
    using Microsoft.Maui.Graphics;
    using DevExpress.Maui.Core.Internal;

    public class TonalPalette {
        readonly double hue;
        readonly double chroma;
        readonly Color[] cache = new Color[101];

        public TonalPalette(double hue, double chroma) {
            this.hue = hue;
            this.chroma = chroma;
        }
        public TonalPalette(Color baseColor) {
            var hct = new HCTColorModel(baseColor);
            hue = hct.Hue;
            chroma = hct.Chroma;
        }
        public TonalPalette(Color[] colors) {
            if (colors.Length != cache.Length)
                throw new ArgumentException($"Colors array must contain {cache.Length} elements", nameof(colors));
            // The caller's array itself becomes the cache, so later writes to it show through the
            // indexer.
            cache = colors;
        }

        Color Tone(int tone) {
            // Both ends are valid: tone 100 works, and 101 or -1 throws.
            if (tone < 0 || tone > 100)
                throw new ArgumentOutOfRangeException(nameof(tone), tone, "Tone must be between 0 and 100");
            if (cache[tone] == null)
                cache[tone] = Color.FromInt(HCTColorModel.From(hue, chroma, tone).ToInt());
            return cache[tone];
        }

        public Color this[int tone] => Tone(tone);
    }
}
