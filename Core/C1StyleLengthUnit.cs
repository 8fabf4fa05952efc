namespace C1.Blazor.Core
{
    /// <summary>
    /// Unit of a <see cref="C1StyleLength"/>.
    /// </summary>
    public enum C1StyleLengthUnit
    {
        /// <summary>CSS pixels (<c>px</c>).</summary>
        PX,
        /// <summary>Same as <see cref="PX"/>.</summary>
        Pixel = PX,
        /// <summary>Same as <see cref="PX"/>.</summary>
        Px = PX,
        /// <summary>Percent of the containing length (<c>%</c>).</summary>
        Percent,
        /// <summary>Font size of the element (<c>em</c>).</summary>
        Em,
        /// <summary>Font size of the root element (<c>rem</c>).</summary>
        Rem,
        /// <summary>Points (<c>pt</c>).</summary>
        Pt,
        /// <summary>Percent of the viewport width (<c>vw</c>).</summary>
        Vw,
        /// <summary>Percent of the viewport height (<c>vh</c>).</summary>
        Vh,
    }

    /// <summary>
    /// Kind of a <see cref="C1StyleLength"/>.
    /// </summary>
    public enum C1StyleLengthKind
    {
        /// <summary>A plain length: a number and a unit.</summary>
        Size,
        /// <summary>Same as <see cref="Size"/>.</summary>
        Length = Size,
    }
}
