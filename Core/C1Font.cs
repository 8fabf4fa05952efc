using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A live view of a control's font settings: each property reads the current value through the getter given at creation.
    /// </summary>
    public class C1Font : IDisposable
    {
        /// <summary>
        /// Dispose clears these fields, so every property reads them through ?.Invoke. A getter
        /// passed as null likewise reads as null.
        /// </summary>
        private Func<C1StyleFontSize?> _size;
        private Func<string> _family;
        private Func<C1StyleFontWeight?> _weight;
        private Func<C1StyleFontStyle?> _style;

        /// <summary>
        /// Creates a font over the getters of size, family, weight and style.
        /// </summary>
        public C1Font(Func<C1StyleFontSize?> size, Func<string> family, Func<C1StyleFontWeight?> weight, Func<C1StyleFontStyle?> style)
        {
            // Only the getters are kept. Each property access calls its getter again, so the font
            // follows later changes to the values behind it.
            _size = size;
            _family = family;
            _weight = weight;
            _style = style;
        }

        /// <summary>The font family, or <c>null</c> when not set.</summary>
        public string FontFamily => _family?.Invoke();

        /// <summary>The font weight, or <c>null</c> when not set.</summary>
        public C1StyleFontWeight? FontWeight => _weight?.Invoke();

        /// <summary>The font style, or <c>null</c> when not set.</summary>
        public C1StyleFontStyle? FontStyle => _style?.Invoke();

        /// <summary>The font size, or <c>null</c> when not set.</summary>
        public C1StyleFontSize? NativeFontSize => _size?.Invoke();

        /// <summary>
        /// Releases the getters; the properties read <c>null</c> afterwards.
        /// </summary>
        public void Dispose()
        {
            // Dropping the delegates releases what they capture. Calling Dispose a second time has
            // no further effect.
            _size = null;
            _family = null;
            _weight = null;
            _style = null;
        }
    }
}
