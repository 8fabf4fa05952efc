using System.Text.Json;
namespace C1.Blazor.Core
{
    /// <summary>
    /// This class provides default configuration of JSON serializer.
    /// </summary>
    internal class JsonSerializerOptionsProvider
    {
        /// <summary>
        /// Shared instance. System.Text.Json locks options after first use, so setting properties
        /// later throws. Case-insensitive matching lets camelCase script names bind to PascalCase
        /// properties.
        /// </summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true,
        };
    }
}
