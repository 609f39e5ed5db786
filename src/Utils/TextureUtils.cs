/*
 * Saves a Texture2D as PNG bytes to a path, creating the directory first when needed. Loads image
 * bytes from a file back into a new texture, returning null and destroying that texture when
 * decoding fails.
 */
using System.IO;
using UnityEngine;

namespace AIFrameworkNET.Utils
{
  internal static class TextureUtils
  {
    public static void SaveTextureToFile(Texture2D texture, string path)
    {
      var directory = Path.GetDirectoryName(path);
      // An empty directory means a bare file name written to the current directory, so nothing
      // needs creating.
      if (directory != string.Empty && !Directory.Exists(directory))
      {
        Directory.CreateDirectory(directory);
      }

      var data = texture.EncodeToPNG();
      File.WriteAllBytes(path, data);
    }

    public static Texture2D LoadTextureFromFile(string path)
    {
      var pngData = File.ReadAllBytes(path);
      // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded image.
      var texture = new Texture2D(2, 2);
      if (!texture.LoadImage(pngData))
      {
        ServiceLocator.Instance.Logger.LogWarning($"Failed to load texture data at {path}");
        // The failed texture is never returned, so it is destroyed here to free its engine object.
        GameObject.Destroy(texture);
        return null;
      }
      
      return texture;
    }
  }
}
