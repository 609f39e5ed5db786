/*
 * Parses the application resources XAML into an XmlDocument so that merged dictionaries can be
 * checked and appended, then serializes it back to UTF-8 bytes. Every uri is turned into an
 * absolute file path and then made relative to the resources uri, so comparisons and new Source
 * attributes share one form.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using BepInEx.Logging;

namespace AIFrameworkNET.Services.GUI;

internal sealed class ResourcesXaml
{
    private readonly ManualLogSource _logger;
    private readonly Uri             _resourcesUri;
    private readonly XmlDocument     _document;

    public ResourcesXaml(ManualLogSource logger, string uri, byte[] content)
    {
        _logger = logger;
        _resourcesUri = RelativeToAbsoluteUri(uri);
        _document = RetrieveDocument(content);
    }

    /// <summary>
    /// The root's first child node is taken as the container of merged dictionaries, and its child
    /// elements carry the Source attributes.
    /// </summary>
    private XmlNode MergedDictionaries => _document.DocumentElement!.ChildNodes[0]!;

    public bool IsResourceDictionaryPresent(string uri)
    {
        var absoluteUri = RelativeToAbsoluteUri(uri);
        // Example: with resources at "Assets/GUI/Resources.xaml", the uri
        // "Assets/GUI/Sprites/A.xaml" becomes "Sprites/A.xaml", which is compared exactly against
        // each Source.
        var relativeUri = _resourcesUri.MakeRelativeUri(absoluteUri).ToString();
        foreach (var childNode in MergedDictionaries.ChildNodes)
        {
            // Child nodes that are not elements, such as comments, are skipped.
            if (childNode is XmlElement resourceDictionary)
            {
                if (resourceDictionary.GetAttribute("Source") == relativeUri)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void AddResourceDictionary(NoesisXaml xaml)
    {
        if (IsResourceDictionaryPresent(xaml.uri))
        {
            return;
        }

        // The element is created in the root's namespace so it serializes without its own xmlns.
        var resourceDictionary = _document.CreateElement("ResourceDictionary", _document.DocumentElement!.NamespaceURI);
        var assetUri = RelativeToAbsoluteUri(xaml.uri);
        var relativeUri = _resourcesUri.MakeRelativeUri(assetUri).ToString();
        resourceDictionary.SetAttribute("Source", relativeUri);

        MergedDictionaries.AppendChild(resourceDictionary);
    }

    public byte[] Export()
    {
        return Encoding.UTF8.GetBytes(_document.OuterXml);
    }

    private Uri RelativeToAbsoluteUri(string uri)
    {
        // Path.GetFullPath resolves against the current directory; only the relative difference
        // between two such uris is used.
        return new Uri(Path.GetFullPath(uri), UriKind.Absolute);
    }

    private XmlDocument RetrieveDocument(byte[] content)
    {
        var xaml = Encoding.UTF8.GetString(content);
        var document = new XmlDocument();
        // A null XmlResolver stops the parser from fetching external resources while it loads.
        document.XmlResolver = null;
        document.LoadXml(xaml);
        return document;
    }
}
