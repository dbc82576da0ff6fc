// Stand-in for the ModernHttpClient package's NativeMessageHandler, which NuGet here does not
// serve. The framework's HttpClientHandler does the real HTTP work.
using System.Net.Http;

namespace ModernHttpClient
{
    /// <summary>
    /// The message handler that Services hands to each new HttpClient.
    /// </summary>
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
