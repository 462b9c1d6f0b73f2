/*
 * Converts between sRGB colours and a hue, chroma and tone description, built on two helpers:
 * ColorSpace handles sRGB linearisation, XYZ and L*, and Cam16 computes CAM16 hue, chroma and
 * lightness J from XYZ and back. A model built from a Color reads hue and chroma through Cam16 and
 * tone through ColorSpace, and keeps the ARGB it came from. From goes the other way: Solve bisects
 * chroma by calling FindByJ, which bisects J and checks each clipped colour with Cam16.Distance.
 * Cam16's viewing-condition constants are fixed once in its static constructor and every
 * conversion reads them.
 */
using System;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Hue, chroma and tone: hue and chroma are the CAM16 colour-appearance values under default
    /// viewing conditions, tone is the CIE L* lightness (0 black, 100 white).
    /// </summary>
    public class HCTColorModel {
        /// <summary>
        /// Alpha is packed into the top byte, but hue, chroma and tone are computed from the RGB
        /// bytes only.
        /// </summary>
        public HCTColorModel(Color color) : this(ToArgb(color)) {
        }
        HCTColorModel(int argb) {
            this.argb = argb;
            Cam16 cam = Cam16.FromArgb(argb);
            Hue = cam.Hue;
            Chroma = cam.Chroma;
            Tone = ColorSpace.LstarFromArgb(argb);
        }

        /// <summary>
        /// The ARGB given or found; a model made by From recomputes hue, chroma and tone from this
        /// rounded sRGB result, so they can differ slightly from the request.
        /// </summary>
        readonly int argb;
        public double Hue { get; }
        public double Chroma { get; }
        public double Tone { get; }

        public int ToInt() {
            return argb;
        }

        /// <summary>
        /// The sRGB colour closest to the request: tone is kept, and chroma is lowered until the
        /// colour fits in sRGB, so a chroma beyond the gamut yields the most colourful colour of
        /// that hue and tone.
        /// </summary>
        public static HCTColorModel From(double hue, double chroma, double tone) {
            return new HCTColorModel(Solve(SanitizeDegrees(hue), chroma, tone));
        }

        static int ToArgb(Color color) {
            color.ToRgba(out byte r, out byte g, out byte b, out byte a);
            // With alpha 255 the shift sets the sign bit, so opaque colours come out as negative
            // ints.
            return (a << 24) | (r << 16) | (g << 8) | b;
        }
        internal static double SanitizeDegrees(double degrees) {
            // The C# remainder keeps the dividend's sign, so -30 stays -30 and is lifted to 330,
            // while 720 gives 0.
            degrees %= 360.0;
            return degrees < 0 ? degrees + 360.0 : degrees;
        }

        /// <summary>
        /// Bisects chroma: the first try asks for the full chroma, later tries keep the highest
        /// chroma for which a colour of the requested hue and tone exists.
        /// </summary>
        static int Solve(double hue, double chroma, double tone) {
            // Chroma under 1, or a tone that rounds to 0 or 100, returns the grey of that tone
            // without searching.
            if(chroma < 1.0 || Math.Round(tone) <= 0.0 || Math.Round(tone) >= 100.0)
                return ColorSpace.ArgbFromLstar(tone);
            // low holds the highest chroma that has worked, high the lowest that failed; mid
            // starts at the full request so the first pass tests it.
            double low = 0.0, high = chroma, mid = chroma;
            bool firstTry = true;
            Cam16 answer = null;
            // After the first pass the bracket halves each time; a failed request of 50 stops
            // after seven halvings, when the width is 50/128 ≈ 0.39.
            while(Math.Abs(low - high) >= 0.4) {
                Cam16 found = FindByJ(hue, mid, tone);
                if(firstTry) {
                    if(found != null) return found.ToArgb();
                    firstTry = false;
                } else if(found == null) {
                    high = mid;
                } else {
                    answer = found;
                    low = mid;
                }
                mid = low + (high - low) / 2.0;
            }
            // If no chroma ever matched, the grey of the requested tone is the fallback.
            return answer == null ? ColorSpace.ArgbFromLstar(tone) : answer.ToArgb();
        }
        /// <summary>
        /// Bisects CAM16 lightness J until the clipped sRGB colour has the requested L*; the match
        /// counts only if clipping kept the hue and chroma (UCS distance at most 1).
        /// </summary>
        static Cam16 FindByJ(double hue, double chroma, double tone) {
            // J is bisected over 0–100 until the bracket is 0.01 wide, steered by whether the
            // clipped colour came out darker or lighter than the requested tone.
            double low = 0.0, high = 100.0;
            double bestDL = 1000.0, bestDE = 1000.0;
            Cam16 best = null;
            while(Math.Abs(low - high) > 0.01) {
                double mid = low + (high - low) / 2.0;
                int clipped = Cam16.FromJch(mid, chroma, hue).ToArgb();
                double clippedTone = ColorSpace.LstarFromArgb(clipped);
                double dL = Math.Abs(tone - clippedTone);
                // Only candidates within 0.2 of the requested L* are checked further.
                if(dL < 0.2) {
                    Cam16 cam = Cam16.FromArgb(clipped);
                    // The comparison colour has the same J and chroma but the requested hue, so dE
                    // grows with how far clipping turned the hue.
                    double dE = cam.Distance(Cam16.FromJch(cam.J, cam.Chroma, hue));
                    if(dE <= 1.0) {
                        // An accepted candidate replaces any earlier one; bestDL and bestDE serve
                        // only the early exit below.
                        bestDL = dL;
                        bestDE = dE;
                        best = cam;
                    }
                }
                // A match exact in both tone and hue ends the search early.
                if(bestDL == 0.0 && bestDE == 0.0) break;
                if(clippedTone < tone) low = mid;
                else high = mid;
            }
            return best;
        }
    }

    /// <summary>
    /// sRGB (D65) to and from CIE XYZ and L*.
    /// </summary>
    static class ColorSpace {
        /// <summary>
        /// D65 reference white in XYZ, scaled so Y is 100.
        /// </summary>
        internal static readonly double[] WhitePoint = { 95.047, 100.0, 108.883 };

        internal static double Linearize(int component) {
            double c = component / 255.0;
            // The sRGB transfer curve, scaled to 0–100 to match the white point: byte 255 gives
            // 100 and byte 0 gives 0.
            return (c <= 0.040449936 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4)) * 100.0;
        }
        internal static int Delinearize(double linear) {
            double c = linear / 100.0;
            c = c <= 0.0031308 ? c * 12.92 : 1.055 * Math.Pow(c, 1.0 / 2.4) - 0.055;
            // Values outside 0–255 are clamped here, which is where out-of-gamut CAM16 results get
            // clipped to sRGB.
            return Math.Clamp((int)Math.Round(c * 255.0), 0, 255);
        }
        internal static double[] XyzFromArgb(int argb) {
            double r = Linearize((argb >> 16) & 0xFF), g = Linearize((argb >> 8) & 0xFF), b = Linearize(argb & 0xFF);
            // The middle row is Y, the luminance that L* is computed from.
            return new[] {
                0.41233895 * r + 0.35762064 * g + 0.18051042 * b,
                0.2126 * r + 0.7152 * g + 0.0722 * b,
                0.01932141 * r + 0.11916382 * g + 0.95034478 * b
            };
        }
        internal static int ArgbFromXyz(double x, double y, double z) {
            int r = Delinearize(3.2413774792388685 * x - 1.5376652402851851 * y - 0.49885366846268053 * z);
            int g = Delinearize(-0.9691452513005321 * x + 1.8758853451067872 * y + 0.04156585616912061 * z);
            int b = Delinearize(0.05562093689691305 * x - 0.20395524564742123 * y + 1.0571799111220335 * z);
            return unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
        }
        internal static double LstarFromY(double y) {
            y /= 100.0;
            // Below 216/24389 L* is linear in Y with slope 24389/27 ≈ 903.3, above it a cube root;
            // Y 18.42 gives 116·0.569 − 16 ≈ 50, and Y 100 gives 100.
            return y <= 216.0 / 24389.0 ? 24389.0 / 27.0 * y : 116.0 * Math.Cbrt(y) - 16.0;
        }
        internal static double YFromLstar(double lstar) {
            double ft = (lstar + 16.0) / 116.0;
            double ft3 = ft * ft * ft;
            // Inverse of LstarFromY, so L* 50 gives Y of about 18.42.
            return (ft3 > 216.0 / 24389.0 ? ft3 : (116.0 * ft - 16.0) / (24389.0 / 27.0)) * 100.0;
        }
        internal static double LstarFromArgb(int argb) {
            return LstarFromY(XyzFromArgb(argb)[1]);
        }
        /// <summary>
        /// The grey of the given L*.
        /// </summary>
        internal static int ArgbFromLstar(double lstar) {
            int c = Delinearize(YFromLstar(lstar));
            // The same byte in red, green and blue gives a neutral grey, always opaque.
            return unchecked((int)0xFF000000) | (c << 16) | (c << 8) | c;
        }
    }

    /// <summary>
    /// CAM16 appearance of a colour under the default viewing conditions: D65 white, an adapting
    /// luminance of a mid-grey (L* 50) world seen at 200 lux, an L* 50 background and an average
    /// surround.
    /// </summary>
    class Cam16 {
        // Viewing conditions, derived once.
        static readonly double[][] M16 = {
            new[] { 0.401288, 0.650173, -0.051461 },
            new[] { -0.250268, 1.204414, 0.045854 },
            new[] { -0.002079, 0.048952, 0.953127 }
        };
        /// <summary>
        /// Set only by the static constructor and read by every conversion below.
        /// </summary>
        static readonly double N, Aw, Nbb, Ncb, C, Nc, Fl, FlRoot, Z;
        static readonly double[] RgbD = new double[3];

        static Cam16() {
            double[] white = ColorSpace.WhitePoint;
            // Adapting luminance from 200 lux: 200/π ≈ 63.66 times the L* 50 grey's relative
            // luminance 0.1842, about 11.7.
            double adaptingLuminance = 200.0 / Math.PI * ColorSpace.YFromLstar(50.0) / 100.0;
            // Surround 2 gives f = 1.0, so the first branch yields c = Lerp(0.59, 0.69, 1.0) =
            // 0.69 and Nc = 1.0.
            double surround = 2.0;
            double f = 0.8 + surround / 10.0;
            C = f >= 0.9 ? Lerp(0.59, 0.69, (f - 0.9) * 10.0) : Lerp(0.525, 0.59, (f - 0.8) * 10.0);
            Nc = f;
            // Degree of adaptation D, clamped to 0–1.
            double d = Math.Clamp(f * (1.0 - 1.0 / 3.6 * Math.Exp((-adaptingLuminance - 42.0) / 92.0)), 0.0, 1.0);
            double[] rgbW = Multiply(M16, white);
            for(int i = 0; i < 3; i++)
                RgbD[i] = d * (100.0 / rgbW[i]) + 1.0 - d;
            double k = 1.0 / (5.0 * adaptingLuminance + 1.0);
            double k4 = k * k * k * k;
            double k4F = 1.0 - k4;
            Fl = k4 * adaptingLuminance + 0.1 * k4F * k4F * Math.Cbrt(5.0 * adaptingLuminance);
            FlRoot = Math.Pow(Fl, 0.25);
            // Background relative luminance n ≈ 0.1842 for the L* 50 background; z and Nbb follow
            // from it.
            N = ColorSpace.YFromLstar(50.0) / white[1];
            Z = 1.48 + Math.Sqrt(N);
            Nbb = 0.725 / Math.Pow(N, 0.2);
            Ncb = Nbb;
            double[] rgbA = new double[3];
            for(int i = 0; i < 3; i++) {
                double af = Math.Pow(Fl * RgbD[i] * rgbW[i] / 100.0, 0.42);
                rgbA[i] = 400.0 * af / (af + 27.13);
            }
            // Achromatic response of the white, used to normalise J so that the white reaches J
            // 100.
            Aw = (2.0 * rgbA[0] + rgbA[1] + 0.05 * rgbA[2]) * Nbb;
        }

        Cam16(double hue, double chroma, double j, double m) {
            Hue = hue;
            Chroma = chroma;
            J = j;
            M = m;
        }

        public double Hue { get; }
        public double Chroma { get; }
        public double J { get; }
        double M { get; }

        public static Cam16 FromArgb(int argb) {
            double[] rgb = Multiply(M16, ColorSpace.XyzFromArgb(argb));
            double[] adapted = new double[3];
            for(int i = 0; i < 3; i++) {
                double rd = RgbD[i] * rgb[i];
                // Compressing the absolute value and restoring the sign keeps negative cone
                // responses from saturated colours valid.
                double af = Math.Pow(Fl * Math.Abs(rd) / 100.0, 0.42);
                adapted[i] = Math.Sign(rd) * 400.0 * af / (af + 27.13);
            }
            double ra = adapted[0], ga = adapted[1], ba = adapted[2];
            // Opponent red–green (a) and yellow–blue (b) axes; their angle gives the hue.
            double a = (11.0 * ra - 12.0 * ga + ba) / 11.0;
            double b = (ra + ga - 2.0 * ba) / 9.0;
            double u = (20.0 * ra + 20.0 * ga + 21.0 * ba) / 20.0;
            double p2 = (40.0 * ra + 20.0 * ga + ba) / 20.0;
            double hue = HCTColorModel.SanitizeDegrees(Math.Atan2(b, a) * 180.0 / Math.PI);
            double ac = p2 * Nbb;
            // Lightness J is the achromatic signal relative to the white's, raised to c·z.
            double j = 100.0 * Math.Pow(ac / Aw, C * Z);
            double eHue = 0.25 * (Math.Cos(hue * Math.PI / 180.0 + 2.0) + 3.8);
            double p1 = 50000.0 / 13.0 * eHue * Nc * Ncb;
            double t = p1 * Math.Sqrt(a * a + b * b) / (u + 0.305);
            double alpha = Math.Pow(t, 0.9) * Math.Pow(1.64 - Math.Pow(0.29, N), 0.73);
            double chroma = alpha * Math.Sqrt(j / 100.0);
            return new Cam16(hue, chroma, j, chroma * FlRoot);
        }

        public static Cam16 FromJch(double j, double chroma, double hue) {
            // No conversion happens here; M is derived from chroma so Distance can use it.
            return new Cam16(hue, chroma, j, chroma * FlRoot);
        }

        /// <summary>
        /// The inverse model; out-of-gamut results are clipped to sRGB.
        /// </summary>
        public int ToArgb() {
            // Zero chroma or zero J gives alpha 0 and avoids a division by zero.
            double alpha = Chroma == 0.0 || J == 0.0 ? 0.0 : Chroma / Math.Sqrt(J / 100.0);
            double t = Math.Pow(alpha / Math.Pow(1.64 - Math.Pow(0.29, N), 0.73), 1.0 / 0.9);
            double hRad = Hue * Math.PI / 180.0;
            double eHue = 0.25 * (Math.Cos(hRad + 2.0) + 3.8);
            double ac = Aw * Math.Pow(J / 100.0, 1.0 / C / Z);
            double p1 = eHue * (50000.0 / 13.0) * Nc * Ncb;
            double p2 = ac / Nbb;
            double hSin = Math.Sin(hRad), hCos = Math.Cos(hRad);
            double gamma = 23.0 * (p2 + 0.305) * t / (23.0 * p1 + 11.0 * t * hCos + 108.0 * t * hSin);
            double a = gamma * hCos, b = gamma * hSin;
            double[] adapted = {
                (460.0 * p2 + 451.0 * a + 288.0 * b) / 1403.0,
                (460.0 * p2 - 891.0 * a - 261.0 * b) / 1403.0,
                (460.0 * p2 - 220.0 * a - 6300.0 * b) / 1403.0
            };
            double[] rgb = new double[3];
            for(int i = 0; i < 3; i++) {
                // An adapted response above 400 would make the fraction negative, so it is floored
                // at 0.
                double cBase = Math.Max(0.0, 27.13 * Math.Abs(adapted[i]) / (400.0 - Math.Abs(adapted[i])));
                rgb[i] = Math.Sign(adapted[i]) * (100.0 / Fl) * Math.Pow(cBase, 1.0 / 0.42) / RgbD[i];
            }
            // The cone signals are taken back to XYZ, and ArgbFromXyz then clamps each channel to
            // sRGB.
            return ColorSpace.ArgbFromXyz(
                1.86206786 * rgb[0] - 1.01125463 * rgb[1] + 0.14918677 * rgb[2],
                0.38752654 * rgb[0] + 0.62171912 * rgb[1] - 0.00897398 * rgb[2],
                -0.01584150 * rgb[0] - 0.03412294 * rgb[1] + 1.04996444 * rgb[2]);
        }

        /// <summary>
        /// Colour difference in the CAM16-UCS space.
        /// </summary>
        public double Distance(Cam16 other) {
            double dJ = UcsJ - other.UcsJ, dA = UcsA - other.UcsA, dB = UcsB - other.UcsB;
            // CAM16-UCS ΔE′ = 1.41·ΔE^0.63, where ΔE is the Euclidean distance in J′, a′, b′.
            return 1.41 * Math.Pow(Math.Sqrt(dJ * dJ + dA * dA + dB * dB), 0.63);
        }
        /// <summary>
        /// UCS lightness J′ and log-compressed colourfulness M′, with c1 = 0.007 and c2 = 0.0228.
        /// </summary>
        double UcsJ => (1.0 + 100.0 * 0.007) * J / (1.0 + 0.007 * J);
        double UcsM => 1.0 / 0.0228 * Math.Log(1.0 + 0.0228 * M);
        double UcsA => UcsM * Math.Cos(Hue * Math.PI / 180.0);
        double UcsB => UcsM * Math.Sin(Hue * Math.PI / 180.0);

        static double Lerp(double start, double stop, double amount) {
            return start + (stop - start) * amount;
        }
        static double[] Multiply(double[][] matrix, double[] v) {
            return new[] {
                matrix[0][0] * v[0] + matrix[0][1] * v[1] + matrix[0][2] * v[2],
                matrix[1][0] * v[0] + matrix[1][1] * v[1] + matrix[1][2] * v[2],
                matrix[2][0] * v[0] + matrix[2][1] * v[1] + matrix[2][2] * v[2]
            };
        }
    }
}
