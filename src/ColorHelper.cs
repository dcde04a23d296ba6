/*
 * Converts between hex color strings and Unity colors; parsing accepts an optional alpha pair,
 * while formatting writes red, green and blue only.
 */
using System.Globalization;
using UnityEngine;

namespace SolleLor
{
    public class ColorHelper
    {    
        public static Color HexToColor(string hex)
        {
            // E.g. "#FF8000" gives (255, 128, 0, 255) and "0xFF800080" gives alpha 128; fewer than
            // six digits makes Substring throw.
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("#", string.Empty);
            var Alpha255 = (byte)255;
            var Red = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            var Green = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            var Blue = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

            if (hex.Length == 8)
            {
                Alpha255 = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            }

            return new Color32(Red, Green, Blue, Alpha255);
        }

        public static string ColorToHex(Color32 color)
        {
            // Alpha is dropped, so a round trip through HexToColor loses transparency.
            string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            return hex;
        }
    }
}
