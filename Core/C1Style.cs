/*
 * Keeps a set of CSS declarations as a map from property name to one or more values. Each value is
 * held both as the text written out and as a typed object that is parsed only when needed. Typed
 * properties read through GetAttributeValue, which parses the stored text once with a
 * property-specific parser and caches the result. They write through SetAttributeValue, which
 * formats the value and replaces or appends it. Parse and the string indexer store raw text with
 * no typed object, so the first typed read does the parsing. ToString emits "name:value;" pairs
 * that Parse reads back, and Merge copies entries for the copy constructor and Clone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace C1.Blazor.Core
{
    public class C1Style : ICloneable
    {
        /// <summary>
        /// Keys are compared ordinally and case-sensitively as given. Parse lowercases names but
        /// the indexer does not, so "Color" and "color" set through the indexer become two keys.
        /// Every stored list holds at least one entry, because a list is only created just before
        /// an Add and Merge copies only nonempty lists.
        /// </summary>
        private Dictionary<string, List<AttributeValue>> _attributes = new Dictionary<string, List<AttributeValue>>();

        public C1Style()
        {
        }

        internal C1Style(Type targetType)
        {
        }

        /// <summary>
        /// Goes through Merge, so the entries land in fresh lists rather than being shared with the
        /// source.
        /// </summary>
        public C1Style(C1Style style)
        {
            Merge(style);
        }

        /// <summary>
        /// The getter hands the CSS name and a parser to GetAttributeValue, which parses the stored
        /// text on the first read and caches it. The setter hands over a formatter that turns the
        /// enum into CSS text. The other enum-typed properties below follow the same pattern.
        /// </summary>
        public C1StyleDisplay? Display
        {
            get => GetAttributeValue("display", C1StyleDisplayEx.Parse);
            set => SetAttributeValue("display", value, C1StyleDisplayEx.ToString);
        }

        public C1StylePosition? Position
        {
            get => GetAttributeValue("position", C1StylePositionEx.Parse);
            set => SetAttributeValue("position", value, C1StylePositionEx.ToString);
        }

        /// <summary>
        /// Uses the default formatter in SetAttributeValue, which is the value's own ToString.
        /// Assigning null therefore formats to null and removes "top" entirely.
        /// </summary>
        public C1StyleLength? Top
        {
            get => GetAttributeValue("top", C1StyleLength.Parse);
            set => SetAttributeValue("top", value);
        }

        public C1StyleLength? Left
        {
            get => GetAttributeValue("left", C1StyleLength.Parse);
            set => SetAttributeValue("left", value);
        }
        public C1StyleLength? Bottom
        {
            get => GetAttributeValue("bottom", C1StyleLength.Parse);
            set => SetAttributeValue("bottom", value);
        }

        public C1StyleLength? Right
        {
            get => GetAttributeValue("right", C1StyleLength.Parse);
            set => SetAttributeValue("right", value);
        }

        public C1StyleLength? MinWidth
        {
            get => GetAttributeValue("min-width", C1StyleLength.Parse);
            set => SetAttributeValue("min-width", value);
        }

        public C1StyleLength? Width
        {
            get => GetAttributeValue("width", C1StyleLength.Parse);
            set => SetAttributeValue("width", value);
        }
        public C1StyleLength? MaxWidth
        {
            get => GetAttributeValue("max-width", C1StyleLength.Parse);
            set => SetAttributeValue("max-width", value);
        }

        public C1StyleLength? MinHeight
        {
            get => GetAttributeValue("min-height", C1StyleLength.Parse);
            set => SetAttributeValue("min-height", value);
        }

        public C1StyleLength? Height
        {
            get => GetAttributeValue("height", C1StyleLength.Parse);
            set => SetAttributeValue("height", value);
        }

        public C1StyleLength? MaxHeight
        {
            get => GetAttributeValue("max-height", C1StyleLength.Parse);
            set => SetAttributeValue("max-height", value);
        }

        public C1StyleLength? LineHeight
        {
            get => GetAttributeValue("line-height", C1StyleLength.Parse);
            set => SetAttributeValue("line-height", value);
        }

        public C1StyleVerticalAlign? VerticalAlign
        {
            get => GetAttributeValue("vertical-align", C1StyleVerticalAlignEx.Parse);
            set => SetAttributeValue("vertical-align", value, C1StyleVerticalAlignEx.ToString);
        }

        /// <summary>
        /// ParseThickness yields null unless it finds one to four pixel lengths. A null parse makes
        /// this getter return null, even though the text stays stored and is still written out by
        /// ToString.
        /// </summary>
        public C1Thickness? Margin
        {
            get => GetAttributeValue("margin", ParseThickness);
            set => SetAttributeValue("margin", value, ToThicknessString);
        }

        public C1Thickness? Padding
        {
            get => GetAttributeValue("padding", ParseThickness);
            set => SetAttributeValue("padding", value, ToThicknessString);
        }

        public C1StyleFontSize? FontSize
        {
            get => GetAttributeValue("font-size", C1StyleFontSize.Parse);
            set => SetAttributeValue("font-size", value);
        }

        /// <summary>
        /// Plain string property: the identity parser returns the stored text unchanged, and
        /// assigning null removes the entry.
        /// </summary>
        public string FontFamily
        {
            get => GetAttributeValue("font-family");
            set => SetAttributeValue("font-family", value);
        }

        public C1StyleFontWeight? FontWeight
        {
            get => GetAttributeValue("font-weight", C1StyleFontWeightEx.Parse);
            set => SetAttributeValue("font-weight", value);
        }

        public C1StyleFontStyle? FontStyle
        {
            get => GetAttributeValue("font-style", C1StyleFontStyleEx.Parse);
            set => SetAttributeValue("font-style", value);
        }

        public C1StyleJustifyContent? JustifyContent
        {
            get => GetAttributeValue("justify-content", C1StyleJustifyContentEx.Parse);
            set => SetAttributeValue("justify-content", value, C1StyleJustifyContentEx.ToString);
        }

        public C1StyleAlignItems? AlignItems
        {
            get => GetAttributeValue("align-items", C1StyleAlignItemsEx.Parse);
            set => SetAttributeValue("align-items", value, C1StyleAlignItemsEx.ToString);
        }

        public C1StyleTextAlign? TextAlign
        {
            get => GetAttributeValue("text-align", C1StyleTextAlignEx.Parse);
            set => SetAttributeValue("text-align", value, C1StyleTextAlignEx.ToString);
        }

        public C1Color BackgroundColor
        {
            get => GetAttributeValue("background-color", C1Color.Parse);
            set => SetAttributeValue("background-color", value);
        }

        public C1StyleBackgroundImage BackgroundImage
        {
            get => GetAttributeValue("background-image", C1StyleBackgroundImage.Parse);
            set => SetAttributeValue("background-image", value);
        }

        public C1Color Color
        {
            get => GetAttributeValue("color", C1Color.Parse);
            set => SetAttributeValue("color", value);
        }

        public C1Color BorderColor
        {
            get => GetAttributeValue("border-color", C1Color.Parse);
            set => SetAttributeValue("border-color", value);
        }

        public C1Thickness? BorderWidth
        {
            get => GetAttributeValue("border-width", ParseThickness);
            set => SetAttributeValue("border-width", value, ToThicknessString);
        }

        public C1Thickness? BorderLeftWidth
        {
            get => GetAttributeValue("border-left-width", ParseThickness);
            set => SetAttributeValue("border-left-width", value, ToThicknessString);
        }

        public C1Thickness? BorderRightWidth
        {
            get => GetAttributeValue("border-right-width", ParseThickness);
            set => SetAttributeValue("border-right-width", value, ToThicknessString);
        }

        public C1Thickness? BorderTopWidth
        {
            get => GetAttributeValue("border-top-width", ParseThickness);
            set => SetAttributeValue("border-top-width", value, ToThicknessString);
        }

        public C1Thickness? BorderBottomWidth
        {
            get => GetAttributeValue("border-bottom-width", ParseThickness);
            set => SetAttributeValue("border-bottom-width", value, ToThicknessString);
        }

        /// <summary>
        /// A slash-separated part with no parseable length, or more than four, makes
        /// ParseCornerRadiusRow throw ArgumentException out of this getter. Nothing is cached in
        /// that case, so every read throws again.
        /// </summary>
        public C1CornerRadius? BorderRadius
        {
            get => GetAttributeValue("border-radius", ParseCornerRadius);
            set => SetAttributeValue("border-radius", value, ToCornerRadiusString);
        }

        public C1StyleBorderStyle? BorderStyle
        {
            get => GetAttributeValue("border-style", C1StyleBorderStyleEx.Parse);
            set => SetAttributeValue("border-style", value, C1StyleBorderStyleEx.ToString);
        }

        public C1StyleBorderStyle? BorderLeftStyle
        {
            get => GetAttributeValue("border-left-style", C1StyleBorderStyleEx.Parse);
            set => SetAttributeValue("border-left-style", value, C1StyleBorderStyleEx.ToString);
        }

        public C1StyleBorderStyle? BorderRightStyle
        {
            get => GetAttributeValue("border-right-style", C1StyleBorderStyleEx.Parse);
            set => SetAttributeValue("border-right-style", value, C1StyleBorderStyleEx.ToString);
        }

        public C1StyleBorderStyle? BorderTopStyle
        {
            get => GetAttributeValue("border-top-style", C1StyleBorderStyleEx.Parse);
            set => SetAttributeValue("border-top-style", value, C1StyleBorderStyleEx.ToString);
        }

        public C1StyleBorderStyle? BorderBottomStyle
        {
            get => GetAttributeValue("border-bottom-style", C1StyleBorderStyleEx.Parse);
            set => SetAttributeValue("border-bottom-style", value, C1StyleBorderStyleEx.ToString);
        }

        /// <summary>
        /// Reads accept a trailing "px" in any case, so "2.5px" and "2.5" both read as 2.5. Writes
        /// emit the bare invariant-culture number, so 2.5 becomes "2.5". Text that double.Parse
        /// rejects throws from the getter.
        /// </summary>
        public double? StrokeWidth
        {
            get => GetAttributeValue("stroke-width", s => double.Parse(s.EndsWith("px", StringComparison.OrdinalIgnoreCase) ? s.Substring(0, s.Length - 2) : s, CultureInfo.InvariantCulture));
            set => SetAttributeValue("stroke-width", value, o => !o.HasValue ? null : o.Value.ToString(CultureInfo.InvariantCulture));
        }

        public C1Color Stroke
        {
            get => GetAttributeValue("stroke", C1Color.Parse);
            set => SetAttributeValue("stroke", value);
        }

        public string GridTemplateRows
        {
            get => GetAttributeValue("grid-template-rows");
            set => SetAttributeValue("grid-template-rows", value);
        }

        public string GridTemplateColumns
        {
            get => GetAttributeValue("grid-template-columns");
            set => SetAttributeValue("grid-template-columns", value);
        }

        public C1StyleGridSpan? GridColumn
        {
            get => GetAttributeValue("grid-column", C1StyleGridSpan.Parse);
            set => SetAttributeValue("grid-column", value);
        }

        public C1StyleGridSpan? GridRow
        {
            get => GetAttributeValue("grid-row", C1StyleGridSpan.Parse);
            set => SetAttributeValue("grid-row", value);
        }

        public C1StyleGridArea? GridArea
        {
            get => GetAttributeValue("grid-area", C1StyleGridArea.Parse);
            set => SetAttributeValue("grid-area", value);
        }

        /// <summary>
        /// Unparseable text such as "auto" reads as null. The cache only keeps non-null results, so
        /// such text is parsed again on every read.
        /// </summary>
        public int? ZIndex
        {
            get => GetAttributeValue<int?>("z-index", s => int.TryParse(s, out var zIndex) ? zIndex : null);
            set => SetAttributeValue("z-index", value);
        }

        public C1StyleWhiteSpace? WhiteSpace
        {
            get => GetAttributeValue("white-space", C1StyleWhiteSpaceEx.Parse);
            set => SetAttributeValue("white-space", value, C1StyleWhiteSpaceEx.ToString);
        }

        /// <summary>
        /// When true, setters append another value under the same name instead of replacing it, and
        /// ToString writes each one as its own declaration. Getters still return the first value
        /// that parses. Merge and Clone do not copy this flag.
        /// </summary>
        public bool AllowRepeatedAttributes { get; set; }

        /// <summary>
        /// Raw text access by CSS name. The getter returns the first stored text, or null when the
        /// name is absent. The setter stores the text with no typed object, so the matching typed
        /// property parses it on its next read; assigning null removes the name. Because the value
        /// handed to SetAttributeValue is null, its no-change check is skipped and the text is
        /// always stored again.
        /// </summary>
        public string this[string attribute]
        {
            get
            {
                if (_attributes.TryGetValue(attribute, out var values))
                {
                    return values.FirstOrDefault().StringValue;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                SetAttributeValue<object>(attribute, null, o => value);
            }
        }

        /// <summary>
        /// Identity parser, so the cached object for a string property is the text itself.
        /// </summary>
        private string GetAttributeValue(string attribute)
        {
            return GetAttributeValue(attribute, s => s);
        }

        /// <summary>
        /// Walks the entries in insertion order. An entry with an empty cache is parsed and the
        /// result stored, so later reads skip the parser. The first entry with a non-null result is
        /// returned, cast to T. An absent name, or a null result for every entry, gives default(T).
        /// Exceptions from the parser are not caught.
        /// </summary>
        private T GetAttributeValue<T>(string attribute, Func<string, T> parser)
        {
            if (_attributes.TryGetValue(attribute, out var values) && values.Count > 0)
            {
                for (var i = 0; i < values.Count; i++)
                {
                    var value = values[i];
                    if (value.ObjValue == null)
                    {
                        // The cache is written only when it is empty. A value stored by a typed
                        // setter is therefore returned as-is, without parsing its text.
                        value.ObjValue = parser(value.StringValue);
                    }

                    // A null parse leaves the cache empty, and the loop moves on to the next
                    // repeated entry.
                    if (value.ObjValue != null)
                    {
                        return (T)value.ObjValue;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Default formatter is the value's ToString, with null mapping to null so that assigning
        /// null removes the property.
        /// </summary>
        private void SetAttributeValue<T>(string attribute, T value)
        {
            SetAttributeValue(attribute, value, (T o) => o?.ToString());
        }
        /// <summary>
        /// There are three outcomes. Nothing changes when the new value equals the cached object of
        /// the first stored entry. The whole name, with every repeated value, is removed when the
        /// formatter returns null. Otherwise the text and typed value are stored, replacing all
        /// earlier values unless AllowRepeatedAttributes is set. For example, setting ZIndex to 3
        /// when the first entry caches 3 returns early.
        /// </summary>
        private void SetAttributeValue<T>(string attribute, T value, Func<T, string> toString)
        {
            List<AttributeValue> list = null;
            // The check runs only for non-null values and compares only the first entry. With
            // repeats allowed, an equal later entry does not stop an append.
            if (_attributes.TryGetValue(attribute, out list) && value != null)
            {
                var matchedValue = list.FirstOrDefault();
                if (matchedValue != null && matchedValue.ObjValue != null && matchedValue.ObjValue.Equals(value))
                {
                    return;
                }
            }

            // Formatting happens before the list is touched, so a null result leads to removal
            // rather than to an entry with no text.
            var strValue = toString(value);
            if (strValue == null)
            {
                // Assigning null to an absent name is a no-op.
                if (list != null)
                {
                    _attributes.Remove(attribute);
                }
            }
            else
            {
                if (list == null)
                {
                    list = new List<AttributeValue>();
                    _attributes[attribute] = list;
                }

                // Without repeats, the previous value is discarded so that each name holds exactly
                // one entry.
                if (!AllowRepeatedAttributes)
                {
                    list.Clear();
                }

                // The typed value is cached right away, so the getter returns it without parsing
                // strValue.
                list.Add(
                new AttributeValue()
                {
                    StringValue = strValue,
                    ObjValue = value
                });
            }
        }

        /// <summary>
        /// Flattens the map into name/text pairs, one per stored value, so repeated values yield
        /// the same name several times. The order follows the dictionary's enumeration.
        /// </summary>
        private IEnumerable<(string, string)> GetAttributes()
        {
            foreach (var attribute in _attributes)
            {
                foreach (var val in attribute.Value)
                {
                    yield return (attribute.Key, val.StringValue);
                }
            }
        }

        /// <summary>
        /// Each name in the source replaces this style's entire list for that name; names found
        /// only here are kept. The source's text is copied. Its cached object is replaced by its
        /// Clone() result when it implements ICloneable and otherwise left empty, so the copy
        /// re-parses from text on its first typed read. A null or empty source changes nothing.
        /// </summary>
        internal void Merge(C1Style style)
        {
            if (style != null && !style.IsEmpty)
            {
                foreach (var av in style._attributes)
                {
                    var values = new List<AttributeValue>();
                    foreach (var attributeValue in av.Value)
                    {
                        object newObjValue = (attributeValue.ObjValue as ICloneable)?.Clone();
                        values.Add(new AttributeValue()
                        {
                            StringValue = attributeValue.StringValue,
                            ObjValue = newObjValue
                        });
                    }
                    _attributes[av.Key] = values;
                }
            }
        }

        /// <summary>
        /// Removal deletes the whole name, so a style whose properties were all set back to null is
        /// empty again.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _attributes.Count == 0;
            }
        }

        /// <summary>
        /// Equality is by text only: both styles need the same number of names, and each text here
        /// must appear among the other style's texts for that name. Cached objects are ignored, so
        /// "10px" and "10.0px" differ, and the order of repeated values does not matter.
        /// </summary>
        public override bool Equals(object obj)
        {
            var style = obj as C1Style;

            if (style == null)
            {
                return false;
            }

            if (style._attributes.Count != _attributes.Count)
            {
                return false;
            }

            foreach (var attribute in _attributes)
            {
                if (!style._attributes.TryGetValue(attribute.Key, out var objValues))
                {
                    return false;
                }

                if (!attribute.Value.All(attValue => objValues.Any(objValue => objValue.StringValue == attValue.StringValue)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Built from the name count and the names only, ignoring values, so styles that Equals
        /// treats as equal get the same hash. "width:10px" and "width:20px" also share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = _attributes.Count;
            foreach (var key in _attributes.Keys)
            {
                hash ^= key.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Writes every stored value as "name:value;" with no spaces, in dictionary enumeration
        /// order. After Parse("Color: red;width:10px"), the stored texts come out as "color:red"
        /// and "width:10px" pieces, each ending in ';'.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (var attr in GetAttributes())
            {
                sb.Append($"{attr.Item1}:{attr.Item2};");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lets a CSS string be assigned where a C1Style is expected, going through Parse.
        /// </summary>
        public static implicit operator C1Style(string style)
        {
            return Parse(style);
        }

        /// <summary>
        /// Splits on ';' and drops empty pieces, then splits each piece at the first ':' only, so
        /// values may themselves contain ':'. Names are trimmed and lowercased, values trimmed, and
        /// both are stored through the indexer with no typed objects. Pieces without ':' are
        /// skipped. A repeated name keeps the last value, because a new style does not allow
        /// repeats. Example: "Color: red;;width:10px" yields color "red" and width "10px".
        /// </summary>
        public static C1Style Parse(string style)
        {
            var res = new C1Style();
            foreach (var attKey in style.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = attKey.Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    res[parts[0].Trim().ToLower()] = parts[1].Trim();
                }
            }

            return res;
        }

        /// <summary>
        /// Null stays null, so setting a thickness property to null removes it.
        /// </summary>
        private static string ToThicknessString(C1Thickness? thickness)
        {
            if (thickness == null)
            {
                return null;
            }

            return ToThicknessString(thickness.Value);
        }

        /// <summary>
        /// A uniform thickness is written as a single pixel length built from Left. Otherwise the
        /// four sides are written in top, right, bottom, left order, which ParseThickness reads
        /// back.
        /// </summary>
        private static string ToThicknessString(C1Thickness thickness, C1StyleLengthUnit unit = C1StyleLengthUnit.PX)
        {
            if (thickness.IsUniform)
            {
                return new C1StyleLength(thickness.Left, unit).ToString();
            }
            else
            {
                return $"{new C1StyleLength(thickness.Top, unit)} {new C1StyleLength(thickness.Right, unit)} {new C1StyleLength(thickness.Bottom, unit)} {new C1StyleLength(thickness.Left, unit)}";
            }
        }

        /// <summary>
        /// Splits on commas and spaces and keeps only the tokens C1StyleLength.TryParse accepts.
        /// One to four pixel lengths are mapped onto the C1Thickness constructor; any non-pixel
        /// unit, no valid lengths, or more than four yields null. Traced: "1px 2px 3px" gives
        /// [1,2,3] and the call receives (2,1,2,3), while "1px 2px 3px 4px" gives (4,1,2,3).
        /// </summary>
        private C1Thickness? ParseThickness(string text)
        {
            var values = text?.Split(',', ' ');
            if (values != null)
            {
                var len = new List<C1StyleLength>();
                foreach (var s in values)
                {
                    if (C1StyleLength.TryParse(s, out var sl))
                    {
                        len.Add(sl);
                    }
                }

                // All is true on an empty list, so text with no valid length falls through every
                // count branch to null.
                if (len.All(l => l.Unit == C1StyleLengthUnit.PX))
                {
                    if (len.Count == 1)
                    {
                        return new C1Thickness(len[0].Value);
                    }
                    else if (len.Count == 2)
                    {
                        return new C1Thickness(len[1].Value, len[0].Value, len[1].Value, len[0].Value);
                    }
                    else if (len.Count == 3)
                    {
                        return new C1Thickness(len[1].Value, len[0].Value, len[1].Value, len[2].Value);
                    }
                    else if (len.Count == 4)
                    {
                        return new C1Thickness(len[3].Value, len[0].Value, len[1].Value, len[2].Value);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Null formats to null, which removes border-radius.
        /// </summary>
        private static string ToCornerRadiusString(C1CornerRadius? cornerRadius)
        {
            if (cornerRadius == null)
            {
                return null;
            }

            return ToCornerRadiusString(cornerRadius.Value);
        }

        /// <summary>
        /// There are four output shapes. Uniform circular corners give one horizontal radius, and
        /// uniform elliptical corners give "h/v". Non-uniform circular corners give four horizontal
        /// radii. Otherwise the output is four horizontals, " / ", then four verticals. The corners
        /// always appear in top-left, top-right, bottom-right, bottom-left order.
        /// </summary>
        private static string ToCornerRadiusString(C1CornerRadius cornerRadius, C1StyleLengthUnit unit = C1StyleLengthUnit.PX)
        {
            if (cornerRadius.IsUniform)
            {
                if (cornerRadius.IsCircle)
                {
                    return cornerRadius.TopLeft.Horizontal.ToString();
                }
                else
                {
                    return $"{cornerRadius.TopLeft.Horizontal}/{cornerRadius.TopLeft.Vertical}";
                }
            }
            else
            {
                if (cornerRadius.IsCircle)
                {
                    return $"{cornerRadius.TopLeft.Horizontal} {cornerRadius.TopRight.Horizontal} {cornerRadius.BottomRight.Horizontal} {cornerRadius.BottomLeft.Horizontal}";
                }
                else
                {
                    return $"{cornerRadius.TopLeft.Horizontal} {cornerRadius.TopRight.Horizontal} {cornerRadius.BottomRight.Horizontal} {cornerRadius.BottomLeft.Horizontal} / {cornerRadius.TopLeft.Vertical} {cornerRadius.TopRight.Vertical} {cornerRadius.BottomRight.Vertical} {cornerRadius.BottomLeft.Vertical}";
                }
            }
        }

        /// <summary>
        /// Splits on '/' and drops empty pieces. One piece passes its four row values straight to
        /// the constructor. Two pieces pair the first row's values, as horizontals, with the second
        /// row's, as verticals, corner by corner. Any other count returns null. Example: "10px 5px
        /// / 2px" pairs (10,5,10,5) with (2,2,2,2).
        /// </summary>
        private C1CornerRadius? ParseCornerRadius(string text)
        {
            var values = text?.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length == 1)
            {
                var row = ParseCornerRadiusRow(values[0]);
                return new C1CornerRadius(row.Item1, row.Item2, row.Item3, row.Item4);
            }
            else if (values.Length == 2)
            {
                var rowH = ParseCornerRadiusRow(values[0]);
                var rowV = ParseCornerRadiusRow(values[1]);
                return new C1CornerRadius(
                    new C1CornerValue(rowH.Item1, rowV.Item1),
                    new C1CornerValue(rowH.Item2, rowV.Item2),
                    new C1CornerValue(rowH.Item3, rowV.Item3),
                    new C1CornerValue(rowH.Item4, rowV.Item4));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Splits on single spaces, keeps the parseable lengths, and expands one to four of them
        /// into four values. One value repeats, two give (a,b,a,b), three give (a,b,c,b), and four
        /// are taken as written. Zero or more than four valid lengths throw ArgumentException.
        /// </summary>
        private (C1StyleLength, C1StyleLength, C1StyleLength, C1StyleLength) ParseCornerRadiusRow(string text)
        {
            var values = text?.Split(' ');
            var len = new List<C1StyleLength>();
            foreach (var s in values)
            {
                if (C1StyleLength.TryParse(s, out var sl))
                {
                    len.Add(sl);
                }
            }

            if (len.Count == 1)
            {
                return (len[0].Value, len[0].Value, len[0].Value, len[0].Value);
            }
            else if (len.Count == 2)
            {
                return (len[0].Value, len[1].Value, len[0].Value, len[1].Value);
            }
            else if (len.Count == 3)
            {
                return (len[0].Value, len[1].Value, len[2].Value, len[1].Value);
            }
            else if (len.Count == 4)
            {
                return (len[0].Value, len[1].Value, len[2].Value, len[3].Value);
            }

            throw new ArgumentException(nameof(text));
        }

        /// <summary>
        /// Copies all entries into a new style via Merge. AllowRepeatedAttributes is not carried
        /// over, so the copy starts with it false.
        /// </summary>
        public object Clone()
        {
            var style = new C1Style();
            style.Merge(this);
            return style;
        }

        /// <summary>
        /// One stored value. StringValue is the CSS text that is written out and compared. ObjValue
        /// caches the parsed typed value; it is null after raw-text writes, after Merge of a
        /// non-cloneable value, or when the text does not parse.
        /// </summary>
        class AttributeValue
        {
            public string StringValue;
            public object ObjValue;
        }
    }
}
