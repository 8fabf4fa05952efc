/*
 * Checks the style, length, color, font and icon value types against the CSS text they write and
 * read. Building a C1Style and calling ToString gives declarations that each end in a semicolon,
 * in the order they were set in these tests. Parse goes the other way: a typed property reads null
 * where the text is not a valid value, while the indexer still returns the raw text. Colors go
 * through parsing, blending and alpha helpers. The icon test finds every public field of the icon
 * class by reflection and renders each one.
 */
using Bunit;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace C1.Blazor.Tests;

public class CoreValuesTests : C1TestContext
{
    [Fact]
    public void Style_LengthsRoundTripAsCss()
    {
        var style = new C1Style { Width = 15.0, Height = "50%" };
        // A double becomes a pixel length and a string is parsed, so 15.0 writes as 15px and "50%"
        // stays 50%.
        Assert.Equal("width:15px;height:50%;", style.ToString());
        Assert.Null(new C1Style().Width);

        // Whitespace after the colons is tolerated, and 2.5em keeps its Em unit.
        var parsed = C1Style.Parse("width: 12px; min-height:2.5em; max-width:auto");
        Assert.Equal(new C1StyleLength(12), parsed.Width);
        Assert.Equal(new C1StyleLength(2.5, C1StyleLengthUnit.Em), parsed.MinHeight);
        Assert.Null(parsed.MaxWidth); // not a length: read as unset, the text stays
        Assert.Equal("auto", parsed["max-width"]);
        Assert.Equal("100%", C1StyleLength.FitParent.ToString());
        Assert.Equal(C1StyleLengthUnit.Pixel, C1StyleLengthUnit.Px);
    }

    [Fact]
    public void Style_ValueWithAColon_IsKept()
    {
        // The value itself contains a colon. The assertion requires the whole declaration to come
        // back, with a semicolon added.
        var cut = Render<C1CheckBox>(p => p.Add(c => c.Style, (C1Style)"background-image:url(https://example.com/tick.png)"));
        Assert.Contains("background-image:url(https://example.com/tick.png);", cut.Find("[role=checkbox]").GetAttribute("style"));
    }

    [Fact]
    public void StyleLength_TryParse_AcceptsBareZeroAndRejectsWords()
    {
        // A bare 0 with no unit reads as zero pixels. A keyword makes TryParse return false, while
        // the implicit conversion from a string throws FormatException.
        Assert.True(C1StyleLength.TryParse("0", out var zero));
        Assert.Equal(0, zero.Value);
        Assert.Equal(C1StyleLengthUnit.PX, zero.Unit);
        Assert.False(C1StyleLength.TryParse("auto", out _));
        Assert.Throws<FormatException>(() => { C1StyleLength l = "wide"; });
    }

    [Fact]
    public void Style_KeywordEnumsWriteCss()
    {
        // CssGrid writes as grid, Right maps to flex-end through ToJustifyContent, Bold writes by
        // its enum name, and _2 writes as "2 / span 1".
        var style = new C1Style
        {
            Display = C1StyleDisplay.CssGrid,
            JustifyContent = C1HorizontalAlignment.Right.ToJustifyContent(),
            FontWeight = C1StyleFontWeight.Bold,
            BorderStyle = C1StyleBorderStyle.Solid,
            GridRow = C1StyleGridSpan._2,
        };
        Assert.Equal("display:grid;justify-content:flex-end;font-weight:Bold;border-style:solid;grid-row:2 / span 1;", style.ToString());

        // Parsing maps weight 700 to Bold. "1 / 4" compares equal to C1StyleGridSpan(1, 3), where
        // 3 is 4 minus 1. The unknown position keyword reads as null.
        var parsed = C1Style.Parse("display:inline-flex;white-space:nowrap;font-weight:700;grid-column:1 / 4;position:nowhere");
        Assert.Equal(C1StyleDisplay.InlineFlex, parsed.Display);
        Assert.Equal(C1StyleWhiteSpace.NoWrap, parsed.WhiteSpace);
        Assert.Equal(C1StyleFontWeight.Bold, parsed.FontWeight);
        Assert.Equal(new C1StyleGridSpan(1, 3), parsed.GridColumn);
        Assert.Null(parsed.Position);
    }

    [Fact]
    public void Style_ThicknessAndCornerRadius()
    {
        // The output shows the argument order is left, top, right, bottom. So (1, 2, 3, 4) writes
        // in CSS top-right-bottom-left order as 2px 3px 4px 1px.
        var style = new C1Style { Margin = new C1Thickness(1, 2, 3, 4), BorderRadius = 4 };
        Assert.Equal("margin:2px 3px 4px 1px;border-radius:4px;", style.ToString());

        // The two-value form "0 8px" means 0 vertical and 8 horizontal, which is (8, 0, 8, 0) in
        // left, top, right, bottom order.
        var parsed = C1Style.Parse("padding:0 8px");
        Assert.Equal(new C1Thickness(8, 0, 8, 0), parsed.Padding);
        // Create(4, 8) writes as "8px 4px 8px 4px": top and bottom are 8 and the sides are 4, so
        // the horizontal value comes first.
        parsed.SetPadding(ThicknessEx.Create(4, 8));
        Assert.Equal("8px 4px 8px 4px", parsed["padding"]);
        Assert.True(new C1Thickness(0).IsZero());
    }

    [Fact]
    public void Color_ParsesCssForms()
    {
        // The constructor takes alpha first. "#abc" doubles each digit to AA, BB and CC at full
        // alpha. The eight-digit form puts alpha, 0x80, in front. In rgba, an alpha of 0.5 becomes
        // 128. Short hex, too few rgb arguments and var() all give null instead of throwing.
        Assert.Equal(new C1Color(255, 0xAA, 0xBB, 0xCC), C1Color.Parse("#abc"));
        Assert.Equal(new C1Color(255, 255, 0, 0), C1Color.Parse(" Red "));
        Assert.Equal(new C1Color(0x80, 255, 0, 0), C1Color.Parse("#80ff0000"));
        Assert.Equal(new C1Color(128, 0, 128, 255), C1Color.Parse("rgba(0, 128, 255, 0.5)"));
        Assert.Equal(C1Color.Transparent, C1Color.Parse("transparent"));
        Assert.Null(C1Color.Parse("#12"));
        Assert.Null(C1Color.Parse("rgb(1,2)"));
        Assert.Null(C1Color.Parse("var(--x)"));

        // Hex output is lowercase. A color with zero alpha writes as rgba() instead.
        Assert.Equal("#d5d5d5", ((C1Color)"#D5D5D5").ToString());
        Assert.Equal("rgba(0,0,0,0)", C1Color.Transparent.ToString());
        Assert.True((C1Color)"white" == C1Color.White);
        Assert.True(ColorEx.Default == null);
    }

    [Fact]
    public void Color_BlendAndWithAlpha()
    {
        // Blending 255 and 0 at 0.5 gives 0x80. An amount of 2 gives White back, and a null first
        // color yields the second.
        Assert.Equal("#808080", ColorEx.Blend(C1Color.White, C1Color.Black, 0.5).ToString());
        Assert.Equal(C1Color.White, ColorEx.Blend(C1Color.White, C1Color.Black, 2));
        Assert.Equal(C1Color.Black, ColorEx.Blend(null, C1Color.Black, 0.5));
        // 128 of 255 writes as alpha 0.502, rounded to three places. A null color stays null.
        Assert.Equal("rgba(255,0,0,0.502)", ColorEx.WithAlpha("red", 128).ToString());
        Assert.Null(ColorEx.WithAlpha(null, 128));
        Assert.Equal("#9b9b9b", ColorEx.FromArgb(255, 155, 155, 155).ToSolidBrush().ToString());
    }

    [Fact]
    public void StyleEx_BrushesMapToCssProperties()
    {
        var style = new C1Style();
        // Background maps to background-color, foreground to color, the border brush to
        // border-color, and a thickness of 1 to border-width:1px. The name navy is stored as
        // #000080.
        style.SetBackground(C1Color.LightGray);
        style.SetForeground("navy");
        style.SetBorderBrush(C1Color.Black);
        style.SetBorderThickness(1);
        Assert.Equal("background-color:#d3d3d3;color:#000080;border-color:#000000;border-width:1px;", style.ToString());
        Assert.Equal(C1Color.LightGray, style.GetBackground());
        Assert.Equal(new C1Color(255, 0, 0, 128), C1Style.Parse("color:#000080").GetForeground());
        // A null brush removes the declaration instead of writing an empty value.
        style.SetBackground(null);
        Assert.Null(style["background-color"]);
    }

    [Fact]
    public void Font_ReadsCurrentValuesUntilDisposed()
    {
        // The font is built from getter delegates, so reassigning the captured size changes what
        // NativeFontSize reports, with no call on the font. After Dispose, FontWeight reads null
        // even though its delegate still returns Bold.
        C1StyleFontSize? size = C1StyleFontSize.Parse("14px");
        var font = new C1Font(() => size, () => "Arial", () => C1StyleFontWeight.Bold, () => null);
        Assert.Equal("14px", font.NativeFontSize.ToString());
        size = 20;
        Assert.Equal("20px", font.NativeFontSize.ToString());
        Assert.Equal("Arial", font.FontFamily);
        font.Dispose();
        Assert.Null(font.FontWeight);
    }

    [Fact]
    public void IconTemplate_RendersSvgStyledByTheGivenStyle()
    {
        // The given style becomes the svg's style attribute. Because the stroke is currentColor,
        // the style's color is what colors the lines.
        var cut = Render(C1IconTemplate.ChevronDown(new C1Style { Width = 14, Height = 14, Color = "red" }));
        var svg = cut.Find("svg");
        Assert.Equal("width:14px;height:14px;color:#ff0000;", svg.GetAttribute("style"));
        Assert.Equal("currentColor", svg.GetAttribute("stroke"));
        Assert.Single(cut.FindAll("path"));

        // Each public field is read as an icon fragment. The count is fixed at 22, so adding an
        // icon field means updating it. Each icon must render at least one path even with a null
        // style.
        var icons = typeof(C1IconTemplate).GetFields().Select(f => (RenderFragment<C1Style>)f.GetValue(null)).ToList();
        Assert.Equal(22, icons.Count);
        foreach (var icon in icons)
        {
            Assert.NotEmpty(Render(icon(null)).FindAll("svg path"));
        }
    }
}
