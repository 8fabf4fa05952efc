/*
 * Turns CSS colour text into immutable ARGB values and back. Parse tries, in order, a leading "#"
 * (handed to ParseHex), the keyword "transparent", a case-insensitive lookup in the name table,
 * and finally an rgb()/rgba() call whose argument list goes to ParseRgb, which reads each
 * component through TryParseComponent. Any text that fits none of these yields null, and the
 * implicit string conversion takes the same path, so a mistyped colour quietly becomes "not set"
 * rather than throwing. ToString writes text that Parse reads back, and equality compares the four
 * components by value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace C1.Blazor.Core
{
    /// <summary>
    /// An sRGB colour with alpha, written and read as CSS text. <c>null</c> stands for "not set" (the default brush).
    /// </summary>
    public class C1Color : IEquatable<C1Color>
    {
        /// <summary>
        /// Maps a colour name to its 24-bit value packed as 0xRRGGBB, with no alpha. The comparer
        /// ignores case, so "Red" and "RED" find the same entry.
        /// </summary>
        private static readonly Dictionary<string, uint> _namedColors = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            { "aliceblue", 0xF0F8FF }, { "antiquewhite", 0xFAEBD7 }, { "aqua", 0x00FFFF }, { "aquamarine", 0x7FFFD4 },
            { "azure", 0xF0FFFF }, { "beige", 0xF5F5DC }, { "bisque", 0xFFE4C4 }, { "black", 0x000000 },
            { "blanchedalmond", 0xFFEBCD }, { "blue", 0x0000FF }, { "blueviolet", 0x8A2BE2 }, { "brown", 0xA52A2A },
            { "burlywood", 0xDEB887 }, { "cadetblue", 0x5F9EA0 }, { "chartreuse", 0x7FFF00 }, { "chocolate", 0xD2691E },
            { "coral", 0xFF7F50 }, { "cornflowerblue", 0x6495ED }, { "cornsilk", 0xFFF8DC }, { "crimson", 0xDC143C },
            { "cyan", 0x00FFFF }, { "darkblue", 0x00008B }, { "darkcyan", 0x008B8B }, { "darkgoldenrod", 0xB8860B },
            { "darkgray", 0xA9A9A9 }, { "darkgreen", 0x006400 }, { "darkgrey", 0xA9A9A9 }, { "darkkhaki", 0xBDB76B },
            { "darkmagenta", 0x8B008B }, { "darkolivegreen", 0x556B2F }, { "darkorange", 0xFF8C00 }, { "darkorchid", 0x9932CC },
            { "darkred", 0x8B0000 }, { "darksalmon", 0xE9967A }, { "darkseagreen", 0x8FBC8F }, { "darkslateblue", 0x483D8B },
            { "darkslategray", 0x2F4F4F }, { "darkslategrey", 0x2F4F4F }, { "darkturquoise", 0x00CED1 }, { "darkviolet", 0x9400D3 },
            { "deeppink", 0xFF1493 }, { "deepskyblue", 0x00BFFF }, { "dimgray", 0x696969 }, { "dimgrey", 0x696969 },
            { "dodgerblue", 0x1E90FF }, { "firebrick", 0xB22222 }, { "floralwhite", 0xFFFAF0 }, { "forestgreen", 0x228B22 },
            { "fuchsia", 0xFF00FF }, { "gainsboro", 0xDCDCDC }, { "ghostwhite", 0xF8F8FF }, { "gold", 0xFFD700 },
            { "goldenrod", 0xDAA520 }, { "gray", 0x808080 }, { "green", 0x008000 }, { "greenyellow", 0xADFF2F },
            { "grey", 0x808080 }, { "honeydew", 0xF0FFF0 }, { "hotpink", 0xFF69B4 }, { "indianred", 0xCD5C5C },
            { "indigo", 0x4B0082 }, { "ivory", 0xFFFFF0 }, { "khaki", 0xF0E68C }, { "lavender", 0xE6E6FA },
            { "lavenderblush", 0xFFF0F5 }, { "lawngreen", 0x7CFC00 }, { "lemonchiffon", 0xFFFACD }, { "lightblue", 0xADD8E6 },
            { "lightcoral", 0xF08080 }, { "lightcyan", 0xE0FFFF }, { "lightgoldenrodyellow", 0xFAFAD2 }, { "lightgray", 0xD3D3D3 },
            { "lightgreen", 0x90EE90 }, { "lightgrey", 0xD3D3D3 }, { "lightpink", 0xFFB6C1 }, { "lightsalmon", 0xFFA07A },
            { "lightseagreen", 0x20B2AA }, { "lightskyblue", 0x87CEFA }, { "lightslategray", 0x778899 }, { "lightslategrey", 0x778899 },
            { "lightsteelblue", 0xB0C4DE }, { "lightyellow", 0xFFFFE0 }, { "lime", 0x00FF00 }, { "limegreen", 0x32CD32 },
            { "linen", 0xFAF0E6 }, { "magenta", 0xFF00FF }, { "maroon", 0x800000 }, { "mediumaquamarine", 0x66CDAA },
            { "mediumblue", 0x0000CD }, { "mediumorchid", 0xBA55D3 }, { "mediumpurple", 0x9370DB }, { "mediumseagreen", 0x3CB371 },
            { "mediumslateblue", 0x7B68EE }, { "mediumspringgreen", 0x00FA9A }, { "mediumturquoise", 0x48D1CC }, { "mediumvioletred", 0xC71585 },
            { "midnightblue", 0x191970 }, { "mintcream", 0xF5FFFA }, { "mistyrose", 0xFFE4E1 }, { "moccasin", 0xFFE4B5 },
            { "navajowhite", 0xFFDEAD }, { "navy", 0x000080 }, { "oldlace", 0xFDF5E6 }, { "olive", 0x808000 },
            { "olivedrab", 0x6B8E23 }, { "orange", 0xFFA500 }, { "orangered", 0xFF4500 }, { "orchid", 0xDA70D6 },
            { "palegoldenrod", 0xEEE8AA }, { "palegreen", 0x98FB98 }, { "paleturquoise", 0xAFEEEE }, { "palevioletred", 0xDB7093 },
            { "papayawhip", 0xFFEFD5 }, { "peachpuff", 0xFFDAB9 }, { "peru", 0xCD853F }, { "pink", 0xFFC0CB },
            { "plum", 0xDDA0DD }, { "powderblue", 0xB0E0E6 }, { "purple", 0x800080 }, { "rebeccapurple", 0x663399 },
            { "red", 0xFF0000 }, { "rosybrown", 0xBC8F8F }, { "royalblue", 0x4169E1 }, { "saddlebrown", 0x8B4513 },
            { "salmon", 0xFA8072 }, { "sandybrown", 0xF4A460 }, { "seagreen", 0x2E8B57 }, { "seashell", 0xFFF5EE },
            { "sienna", 0xA0522D }, { "silver", 0xC0C0C0 }, { "skyblue", 0x87CEEB }, { "slateblue", 0x6A5ACD },
            { "slategray", 0x708090 }, { "slategrey", 0x708090 }, { "snow", 0xFFFAFA }, { "springgreen", 0x00FF7F },
            { "steelblue", 0x4682B4 }, { "tan", 0xD2B48C }, { "teal", 0x008080 }, { "thistle", 0xD8BFD8 },
            { "tomato", 0xFF6347 }, { "turquoise", 0x40E0D0 }, { "violet", 0xEE82EE }, { "wheat", 0xF5DEB3 },
            { "white", 0xFFFFFF }, { "whitesmoke", 0xF5F5F5 }, { "yellow", 0xFFFF00 }, { "yellowgreen", 0x9ACD32 },
        };

        /// <summary>Fully transparent black.</summary>
        public static readonly C1Color Transparent = new C1Color(0, 0, 0, 0);

        /// <summary>CSS <c>lightgray</c> (#d3d3d3).</summary>
        public static readonly C1Color LightGray = new C1Color(255, 0xD3, 0xD3, 0xD3);

        /// <summary>CSS <c>darkgray</c> (#a9a9a9).</summary>
        public static readonly C1Color DarkGray = new C1Color(255, 0xA9, 0xA9, 0xA9);

        /// <summary>Opaque white.</summary>
        public static readonly C1Color White = new C1Color(255, 255, 255, 255);

        /// <summary>Opaque black.</summary>
        public static readonly C1Color Black = new C1Color(255, 0, 0, 0);

        /// <summary>
        /// Creates a colour from its alpha, red, green and blue components.
        /// </summary>
        public C1Color(byte a, byte r, byte g, byte b)
        {
            // The order is alpha first, then red, green and blue. CSS text puts alpha last, so the
            // parsers below reorder their values when they call this constructor.
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>Alpha component (0 transparent, 255 opaque).</summary>
        public byte A { get; }

        /// <summary>Red component.</summary>
        public byte R { get; }

        /// <summary>Green component.</summary>
        public byte G { get; }

        /// <summary>Blue component.</summary>
        public byte B { get; }

        /// <summary>
        /// Parses CSS colour text: a named colour, <c>transparent</c>, <c>#rgb</c>, <c>#rrggbb</c>, <c>#aarrggbb</c>,
        /// <c>rgb(r, g, b)</c> or <c>rgba(r, g, b, a)</c>. Returns <c>null</c> when the text is not a colour.
        /// </summary>
        public static C1Color Parse(string s)
        {
            // Null, empty and blank text are all "not set", not an error.
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }

            var text = s.Trim();
            if (text.StartsWith("#"))
            {
                // Only the digits are passed on; ParseHex decides the format from how many digits
                // there are.
                return ParseHex(text.Substring(1));
            }

            if (string.Equals(text, "transparent", StringComparison.OrdinalIgnoreCase))
            {
                // Returns the shared static instance. The type exposes only getters, so callers
                // cannot change it.
                return Transparent;
            }

            // A name match is checked before the function test below, so a table name never
            // reaches the rgb() parsing.
            if (_namedColors.TryGetValue(text, out var rgb))
            {
                // Each byte cast keeps the low eight bits of the shifted value; for example,
                // 0x123456 gives R 0x12, G 0x34 and B 0x56.
                return new C1Color(255, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
            }

            var open = text.IndexOf('(');
            if (open > 0 && text.EndsWith(")"))
            {
                // Trimming and lowercasing let "RGB (" and "rgba(" match as well. Because open
                // must be above 0, text that starts with "(" has no function name and falls
                // through to null.
                var function = text.Substring(0, open).Trim().ToLowerInvariant();
                if (function == "rgb" || function == "rgba")
                {
                    // Takes the text between the brackets. For "rgb(1,2,3)" (length 10, open 3)
                    // this is Substring(4, 5), which is "1,2,3".
                    return ParseRgb(text.Substring(open + 1, text.Length - open - 2));
                }
            }

            return null;
        }

        private static C1Color ParseHex(string hex)
        {
            // Digits that are not hex, or more than eight of them (which overflow a uint), fail
            // here.
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            {
                return null;
            }

            // The length is checked only after parsing, so "#12345" parses as a number but still
            // returns null in the default case.
            switch (hex.Length)
            {
                case 3:
                    // Each hex digit is doubled by multiplying by 17; for "#f80", 0xF gives 255,
                    // 0x8 gives 136 and 0x0 gives 0. The colour is opaque.
                    return new C1Color(255, (byte)(((v >> 8) & 0xF) * 17), (byte)(((v >> 4) & 0xF) * 17), (byte)((v & 0xF) * 17));
                case 6:
                    return new C1Color(255, (byte)(v >> 16), (byte)(v >> 8), (byte)v);
                case 8:
                    // The eight-digit form puts alpha in the top byte, ahead of red.
                    return new C1Color((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
                default:
                    return null;
            }
        }

        private static C1Color ParseRgb(string args)
        {
            // Accepts "r, g, b", "r, g, b, a" and the space form "r g b / a".
            var parts = args.Replace("/", " ").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The function name does not fix the count, so "rgb(…)" with four parts and "rgba(…)"
            // with three are both accepted.
            if (parts.Length != 3 && parts.Length != 4)
            {
                return null;
            }

            // The components are held in a buffer so that no colour is built unless all three
            // parse.
            var c = new byte[3];
            for (var i = 0; i < 3; i++)
            {
                if (!TryParseComponent(parts[i], 255, out var value))
                {
                    return null;
                }

                c[i] = value;
            }

            // Without a fourth part the colour is opaque.
            byte a = 255;
            // Alpha uses scale 1, so "0.5" and "50%" both mean half.
            if (parts.Length == 4 && !TryParseComponent(parts[3], 1, out a))
            {
                return null;
            }

            return new C1Color(a, c[0], c[1], c[2]);
        }

        private static bool TryParseComponent(string text, double scale, out byte value)
        {
            value = 0;
            // With a "%" suffix the number is read as a percentage and the scale is ignored, so
            // "50%" means half for a colour component and for alpha alike.
            var percent = text.EndsWith("%");
            if (!double.TryParse(percent ? text.Substring(0, text.Length - 1) : text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
            {
                return false;
            }

            // Colour components are divided by 255 and alpha by 1; for example, "128" with scale
            // 255 gives about 0.502.
            var fraction = percent ? d / 100 : d / scale;
            // The value is clamped before scaling, so "300" gives 255 and "-5" gives 0. Math.Round
            // rounds halves to even: alpha 0.5 becomes 127.5, which rounds to 128.
            value = (byte)Math.Round(Math.Clamp(fraction, 0, 1) * 255);
            return true;
        }

        /// <summary>
        /// CSS text of the colour: <c>#rrggbb</c> when opaque, <c>rgba(r,g,b,a)</c> otherwise.
        /// </summary>
        public override string ToString()
        {
            // Opaque colours drop alpha and use two-digit lowercase hex, so R 10 is written "0a".
            if (A == 255)
            {
                return $"#{R:x2}{G:x2}{B:x2}";
            }

            // The invariant culture keeps "." as the decimal point. Alpha 128 is written as 0.502;
            // Parse reads that back as 128.01, which rounds to 128.
            return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", R, G, B, Math.Round(A / 255.0, 3));
        }

        /// <summary>Value equality on the four components.</summary>
        public bool Equals(C1Color other)
        {
            // The "is not null" pattern does not call the overloaded == operator, so the check
            // cannot recurse into it.
            return other is not null && A == other.A && R == other.R && G == other.G && B == other.B;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // An object that is not a C1Color becomes null here and so compares unequal.
            return Equals(obj as C1Color);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The four bytes fill separate bits of the int, so two colours hash alike exactly when
            // Equals finds them equal.
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        /// <summary>Value equality; two <c>null</c> colours are equal.</summary>
        public static bool operator ==(C1Color left, C1Color right)
        {
            // "is null" bypasses this operator, which avoids infinite recursion. A null left side
            // equals only a null right side.
            return left is null ? right is null : left.Equals(right);
        }

        /// <summary>Value inequality.</summary>
        public static bool operator !=(C1Color left, C1Color right)
        {
            return !(left == right);
        }

        /// <summary>Parses CSS colour text (see <see cref="Parse"/>).</summary>
        public static implicit operator C1Color(string s)
        {
            // Invalid text converts to null without throwing.
            return Parse(s);
        }
    }
}
