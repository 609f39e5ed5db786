// Stand-in for Unity's engine (UnityEngine): the members that the plug-in, the game and the launcher
// call, and no more. PNG work is handed on to StbImageSharp and StbImageWriteSharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
  public class Object
  {
    private static int _lastInstanceId;
    private readonly int _instanceId = ++_lastInstanceId;

    public string name { get; set; }

    public int GetInstanceID() => _instanceId;

    // Nothing here holds engine memory, so the garbage collector frees what Unity would.
    public static void Destroy(Object obj)
    {
    }

    // This stand-in never unloads a scene, so every object outlives scene changes already.
    public static void DontDestroyOnLoad(Object target)
    {
    }
  }

  public class GameObject : Object
  {
    public GameObject(string name)
    {
      this.name = name;
    }

    public T AddComponent<T>() where T : MonoBehaviour => (T)AddComponent(typeof(T));

    public MonoBehaviour AddComponent(Type componentType)
    {
      var component = (MonoBehaviour)Activator.CreateInstance(componentType, true);
      component.name = name;
      // Unity sends Awake, public or not, as soon as the component is added.
      componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
      return component;
    }
  }

  public class MonoBehaviour : Object
  {
    // Unity resumes a coroutine once a frame; with no frames here it runs to its end at once, and
    // each IEnumerator that it yields runs to its end before it goes on.
    public void StartCoroutine(IEnumerator routine)
    {
      while (routine.MoveNext())
      {
        if (routine.Current is IEnumerator inner)
        {
          StartCoroutine(inner);
        }
      }
    }
  }

  public class ScriptableObject : Object
  {
    public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
  }

  public enum TextureFormat { RGBA32 }

  public enum RenderTextureFormat { Default }

  public enum RenderTextureReadWrite { Linear }

  public struct Rect
  {
    public Rect(float x, float y, float width, float height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
  }

  public class Texture : Object
  {
    // Four bytes a pixel (RGBA), row after row.
    internal byte[] _pixels;

    public int width { get; private set; }
    public int height { get; private set; }

    internal void SetPixels(int width, int height, byte[] pixels)
    {
      this.width = width;
      this.height = height;
      _pixels = pixels;
    }
  }

  public class Texture2D : Texture
  {
    public Texture2D(int width, int height)
    {
      SetPixels(width, height, new byte[width * height * 4]);
    }

    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
    {
    }

    public bool LoadImage(byte[] data)
    {
      ImageResult image;
      try
      {
        image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
      }
      catch (Exception)
      {
        return false;
      }

      SetPixels(image.Width, image.Height, image.Data);
      return true;
    }

    public byte[] EncodeToPNG()
    {
      using var stream = new MemoryStream();
      new ImageWriter().WritePng(_pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
      return stream.ToArray();
    }

    public void ReadPixels(Rect source, int destX, int destY)
    {
      var active = RenderTexture.active;
      for (var row = 0; row < (int)source.height; row++)
      {
        Array.Copy(active._pixels, (((int)source.y + row) * active.width + (int)source.x) * 4,
                   _pixels, ((destY + row) * width + destX) * 4, (int)source.width * 4);
      }
    }

    // The pixels live on this side only, so there is nothing to upload.
    public void Apply()
    {
    }
  }

  public class RenderTexture : Texture
  {
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
    {
      SetPixels(width, height, new byte[width * height * 4]);
    }

    public static RenderTexture active { get; set; }

    public void Release()
    {
    }
  }

  public static class Graphics
  {
    // The callers' textures share one size, so no scaling is done.
    public static void Blit(Texture source, RenderTexture dest)
    {
      dest.SetPixels(source.width, source.height, (byte[])source._pixels.Clone());
    }
  }

  public static class Resources
  {
    private static readonly Dictionary<string, Object> _assets = new();

    // The build holds no art, so each path gives a blank texture made here, the same one every time.
    public static T Load<T>(string path) where T : Object
    {
      if (!_assets.TryGetValue(path, out var asset))
      {
        _assets[path] = asset = new Texture2D(64, 64) { name = Path.GetFileName(path) };
      }

      return (T)asset;
    }
  }

  public class Sprite : Object
  {
    public Rect textureRect { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect) => new Sprite { textureRect = rect };
  }

  public struct SecondarySpriteTexture
  {
  }
}

namespace UnityEngine.U2D
{
  public struct SpriteBone
  {
  }
}

namespace UnityEngine.SceneManagement
{
  public struct Scene
  {
    public string name { get; internal set; }
  }

  public enum LoadSceneMode { Single }

  public static class SceneManager
  {
    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    public static void LoadScene(string sceneName)
    {
      sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
    }
  }
}
