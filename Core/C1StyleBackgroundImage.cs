using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A CSS <c>background-image</c> given by URL.
    /// </summary>
    public class C1StyleBackgroundImage : IEquatable<C1StyleBackgroundImage>
    {
        /// <summary>
        /// Creates a background image from the image URL.
        /// </summary>
        public C1StyleBackgroundImage(string url)
        {
            Url = url;
        }

        /// <summary>The image URL.</summary>
        public string Url { get; }

        /// <summary>
        /// Parses <c>url(...)</c> (with or without quotes); returns <c>null</c> otherwise.
        /// </summary>
        public static C1StyleBackgroundImage Parse(string s)
        {
            var text = s?.Trim();
            // The prefix test ignores case, so URL(...) is accepted.
            if (text == null || !text.StartsWith("url(", StringComparison.OrdinalIgnoreCase) || !text.EndsWith(")"))
            {
                return null;
            }

            // Drops the "url(" prefix and ")" suffix, then the spaces and quotes around the URL:
            // url( "a.png" ) gives a.png.
            var url = text.Substring(4, text.Length - 5).Trim().Trim('"', '\'');
            return new C1StyleBackgroundImage(url);
        }

        /// <summary>CSS text: <c>url("...")</c>.</summary>
        public override string ToString()
        {
            // Always writes double quotes, so Parse(ToString()) returns an equal image unless the
            // URL itself starts or ends with a quote or space.
            return $"url(\"{Url}\")";
        }

        /// <summary>Value equality on the URL.</summary>
        public bool Equals(C1StyleBackgroundImage other)
        {
            return other != null && Url == other.Url;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as C1StyleBackgroundImage);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Url?.GetHashCode() ?? 0;
        }
    }
}
