// Stand-in for NoesisGUI: the Noesis and NoesisApp types that the plug-in and the game use, and its
// Unity classes. No view is rendered: NoesisUnity.Init registers the XAML that the settings hold, then
// loads the application resources through the XAML provider and keeps their keyed images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Noesis;
using UnityEngine;

namespace Noesis
{
  public static class GUI
  {
    private static ResourceDictionary _applicationResources;

    public static ResourceDictionary GetApplicationResources() => _applicationResources;

    public static void SetApplicationResources(ResourceDictionary resources) => _applicationResources = resources;
  }

  public class ResourceDictionary
  {
    private readonly Dictionary<object, object> _entries = new();

    // A key that isn't there gives null.
    public object this[object key]
    {
      get => _entries.TryGetValue(key, out var value) ? value : null;
      set => _entries[key] = value;
    }
  }

  public class ImageSource
  {
    public ImageSource(string uriSource)
    {
      UriSource = uriSource;
    }

    public string UriSource { get; }

    public override string ToString() => UriSource;
  }

  public enum Visibility { Visible, Collapsed }

  public class Button
  {
    public Visibility Visibility { get; set; }
  }
}

namespace NoesisApp
{
  public class MediaElement
  {
    public Uri Source { get; set; }
  }
}

public class NoesisXaml : ScriptableObject
{
  public struct Texture
  {
    public string uri;
    public UnityEngine.Texture texture;
  }

  public struct Xaml
  {
    public string uri;
    public NoesisXaml xaml;
  }

  public string uri;
  public byte[] content;
  public Texture[] textures = Array.Empty<Texture>();
  public Xaml[] xamls;
}

public class NoesisXamlProvider
{
  public struct XamlValue
  {
    public NoesisXaml xaml;
  }

  public static readonly NoesisXamlProvider instance = new();

  private readonly Dictionary<string, XamlValue> _xamls = new();

  public void Register(string uri, NoesisXaml xaml)
  {
    _xamls[uri] = new XamlValue { xaml = xaml };
  }

  public Stream LoadXaml(Uri uri)
  {
    return new MemoryStream(_xamls[uri.OriginalString].xaml.content);
  }
}

/// <summary>
/// Holds the game's built-in GUI: the application resources, which merge the faces of the game's own
/// lords.
/// </summary>
public class NoesisSettings : ScriptableObject
{
  private const string Namespaces = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";

  private static NoesisSettings _instance;

  public NoesisXaml applicationResources;

  public static NoesisSettings Get()
  {
    if (_instance == null)
    {
      var faces = CreateXaml("Assets/GUI/Sprites/Faces.xaml", string.Concat(Enumerable.Range(1, 19).Select(i =>
        $"<BitmapImage x:Key=\"Face {i:D2}\" UriSource=\"Faces/face{i:D2}.png\"/>")));
      _instance = CreateInstance<NoesisSettings>();
      _instance.applicationResources = CreateXaml("Assets/GUI/Resources.xaml",
        "<ResourceDictionary.MergedDictionaries><ResourceDictionary Source=\"Sprites/Faces.xaml\"/></ResourceDictionary.MergedDictionaries>");
      _instance.applicationResources.xamls = new[] { new NoesisXaml.Xaml { uri = faces.uri, xaml = faces } };
    }

    return _instance;
  }

  private static NoesisXaml CreateXaml(string uri, string entries)
  {
    var xaml = CreateInstance<NoesisXaml>();
    xaml.uri = uri;
    xaml.content = Encoding.UTF8.GetBytes($"<ResourceDictionary {Namespaces}>{entries}</ResourceDictionary>");
    return xaml;
  }
}

public static class NoesisUnity
{
  private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

  private static bool _initialized;

  // There is no native core to start here.
  public static void InitCore()
  {
  }

  public static void Init()
  {
    if (_initialized)
    {
      return;
    }

    _initialized = true;
    var resources = NoesisSettings.Get().applicationResources;
    NoesisXamlProvider.instance.Register(resources.uri, resources);
    foreach (var dependency in resources.xamls)
    {
      NoesisXamlProvider.instance.Register(dependency.uri, dependency.xaml);
    }

    var dictionary = new ResourceDictionary();
    LoadResources(dictionary, resources.uri);
    GUI.SetApplicationResources(dictionary);
  }

  /// <summary>
  /// A merged dictionary's Source is relative to the XAML that names it.
  /// </summary>
  private static void LoadResources(ResourceDictionary dictionary, string uri)
  {
    var document = new XmlDocument();
    using (var stream = NoesisXamlProvider.instance.LoadXaml(new Uri(uri, UriKind.Relative)))
    {
      document.Load(stream);
    }

    foreach (var element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
    {
      if (element.LocalName == "ResourceDictionary.MergedDictionaries")
      {
        foreach (var merged in element.ChildNodes.OfType<XmlElement>())
        {
          LoadResources(dictionary, Path.Combine(Path.GetDirectoryName(uri), merged.GetAttribute("Source")));
        }
      }
      else if (element.LocalName == "BitmapImage")
      {
        // Only BitmapImage entries are kept, each as an ImageSource that holds just its UriSource
        // text, and every other element is skipped; NoesisGUI itself parses each element of the
        // XAML into its full object.
        dictionary[element.GetAttribute("Key", XamlNamespace)] = new ImageSource(element.GetAttribute("UriSource"));
      }
    }
  }
}
