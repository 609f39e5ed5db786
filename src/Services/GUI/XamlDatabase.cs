/*
 * Caches xaml bytes by uri and falls back, on the first request, to the file at that uri under the
 * export folder. SetContent adds or replaces an entry, and later reads return it without touching
 * disk.
 */
using System.Collections.Generic;
using System.IO;

namespace AIFrameworkNET.Services.GUI;

internal sealed class XamlDatabase
{
    public const string XamlExportDirectory = "Stronghold Crusader Definitive Edition_Data/StreamingAssets/GUI/Xaml/";

    private readonly Dictionary<string, byte[]> _content = new();

    public byte[] RetrieveContent(string uri)
    {
        if (_content.TryGetValue(uri, out var content))
        {
            return content;
        }

        var exportedPath = Path.Combine(XamlExportDirectory, uri);
        // Throws if the file is missing, and then nothing is cached.
        var exportedContent = File.ReadAllBytes(exportedPath);
        _content[uri] = exportedContent;

        return exportedContent;
    }

    public void SetContent(string uri, byte[] content)
    {
        _content[uri] = content;
    }
}
