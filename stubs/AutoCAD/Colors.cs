// Stand-in for the CAD host's managed API (not the real product), kept in memory: colours by
// index (the 255-entry indexed palette) or by RGB, with the nearest index for an RGB colour.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByAci
    }

    public sealed class Color
    {
        private static readonly byte[][] Palette = BuildPalette();

        private Color(short colorIndex, byte red, byte green, byte blue)
        {
            ColorIndex = colorIndex;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>For an RGB colour, the index of the nearest palette entry.</summary>
        public short ColorIndex { get; }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        public static Color FromColor(System.Drawing.Color color)
        {
            return new Color(NearestIndex(color.R, color.G, color.B), color.R, color.G, color.B);
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorIndex < 0 || colorIndex > 256)
                throw new ArgumentOutOfRangeException(nameof(colorIndex));
            // 0 (by block) and 256 (by layer) have no colour of their own; they are shown as 7.
            byte[] rgb = Palette[colorIndex == 0 || colorIndex == 256 ? 7 : colorIndex];
            return new Color(colorIndex, rgb[0], rgb[1], rgb[2]);
        }

        /// <summary>The first index with the smallest RGB distance, so exact standard colours map to 1-9.</summary>
        private static short NearestIndex(byte r, byte g, byte b)
        {
            short best = 1;
            int bestDistance = int.MaxValue;
            for (short i = 1; i <= 255; i++)
            {
                int dr = Palette[i][0] - r, dg = Palette[i][1] - g, db = Palette[i][2] - b;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                }
            }
            return best;
        }

        /// <summary>
        /// 1-9 are the standard colours. 10-249 run through 24 hues 15 degrees apart, ten entries
        /// per hue: five brightness levels (100, 80, 60, 50 and 30 %), each full and pale (half-way
        /// to white). 250-255 are greys from dark to white.
        /// </summary>
        private static byte[][] BuildPalette()
        {
            var p = new byte[256][];
            p[0] = new byte[] { 0, 0, 0 };
            p[1] = new byte[] { 255, 0, 0 };
            p[2] = new byte[] { 255, 255, 0 };
            p[3] = new byte[] { 0, 255, 0 };
            p[4] = new byte[] { 0, 255, 255 };
            p[5] = new byte[] { 0, 0, 255 };
            p[6] = new byte[] { 255, 0, 255 };
            p[7] = new byte[] { 255, 255, 255 };
            p[8] = new byte[] { 128, 128, 128 };
            p[9] = new byte[] { 192, 192, 192 };
            double[] levels = { 1.0, 0.8, 0.6, 0.5, 0.3 };
            for (int i = 10; i < 250; i++)
            {
                double hue = (i - 10) / 10 * 15.0;
                double level = levels[(i % 10) / 2];
                bool pale = i % 2 == 1;
                var rgb = new byte[3];
                for (int c = 0; c < 3; c++)
                {
                    double v = HueComponent(hue, c);
                    if (pale)
                        v = (v + 1.0) / 2.0;
                    rgb[c] = (byte)Math.Floor(v * level * 255.0 + 1e-9);
                }
                p[i] = rgb;
            }
            for (int i = 250; i < 256; i++)
            {
                byte grey = (byte)Math.Round(51 + (255 - 51) * (i - 250) / 5.0);
                p[i] = new byte[] { grey, grey, grey };
            }
            return p;
        }

        /// <summary>Red (c = 0), green (1) or blue (2) of a fully saturated, full-brightness hue.</summary>
        private static double HueComponent(double hue, int c)
        {
            double h = ((hue - c * 120.0) % 360.0 + 360.0) % 360.0;
            if (h > 180.0)
                h = 360.0 - h;
            return h <= 60.0 ? 1.0 : h >= 120.0 ? 0.0 : (120.0 - h) / 60.0;
        }
    }
}
