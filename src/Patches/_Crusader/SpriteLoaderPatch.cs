// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

using AIFrameworkNET.Services;
using AIFrameworkNET.Services.CommandLine;
using AIFrameworkNET.Unity.Asset.Texture.Importer;
using static AIFrameworkNET.Unity.YamlSerialization;
using AIFrameworkNET.Utils;
using HarmonyLib;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AIFrameworkNET.Patches._Crusader
{
    /// <summary>
    /// Skips sprite loading on fast launch, and wraps each per-path sprite load. Once the load
    /// finishes, AllTileSprites atlases can be exported as a PNG plus YAML meta, and atlas files
    /// found on disk are read back.
    /// </summary>
    [HarmonyPatch(typeof(spriteLoader))]
    static class SpriteLoaderPatch
    {
        /// <summary>
        /// The two dictionaries share keys. allSprites holds the loaded sprites, and
        /// spriteToFileMatch holds the path each one came from, which CreateMetaForSpriteAtlas
        /// compares against the atlas path.
        /// </summary>
        static readonly AccessTools.FieldRef<spriteLoader, Dictionary<string, Sprite>> _allSprites = AccessTools.FieldRefAccess<spriteLoader, Dictionary<string, Sprite>>("allSprites");
        static readonly AccessTools.FieldRef<spriteLoader, Dictionary<string, string>> _spriteToFileMatch = AccessTools.FieldRefAccess<spriteLoader, Dictionary<string, string>>("spriteToFileMatch");

        /// <summary>
        /// The empty type array selects the parameterless loadSprites. On fast launch,
        /// spritesLoaded is set so the loader reports as loaded, and returning false skips the
        /// load.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(spriteLoader.loadSprites), new System.Type[] { })]
        public static bool LoadSprites_Prefix(spriteLoader __instance)
        {
            ICommandLineService commandLine = ServiceLocator.Instance.CommandLine;
            if (commandLine.IsFastLaunch)
            {
                ServiceLocator.Instance.Logger.LogInfo("Skip sprites loading.");
                __instance.spritesLoaded = true;
                return false;
            }
            return true; //Execute original method
        }

        /// <summary>
        /// Targets the overload that takes a path and two flags. Replacing __result makes the
        /// caller iterate the wrapper instead of the original enumerator.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(spriteLoader.loadSprites), typeof(string), typeof(bool), typeof(bool))]
        public static void LoadSprites_Postfix(spriteLoader __instance, ref IEnumerator __result, string path, bool makeMask, bool foliage)
        {
            __result = LoadSpriteWrapped(__instance, __result, path, makeMask, foliage);
        }

        private static IEnumerator LoadSpriteWrapped(spriteLoader __instance, IEnumerator __result, string path, bool makeMask, bool foliage)
        {
            // In a Unity coroutine, yielding the original enumerator runs it to completion first,
            // so the export and import below see the loaded sprites.
            yield return __result;
            // Export happens only with the export flag and only for paths ending in
            // AllTileSprites. Import is attempted for every path.
            if (ServiceLocator.Instance.CommandLine.IsExport && path.EndsWith("AllTileSprites"))
            {
                ExportSpriteAtlas(__instance, path);
            }
            ImportSpriteAtlas(path);
        }

        private static void ExportSpriteAtlas(spriteLoader __instance, string path)
        {
            ExportSpriteAtlasTexture(path);
            ExportSpriteAtlasMeta(__instance, path);
        }

        private static void ExportSpriteAtlasTexture(string path)
        {
            // The loaded atlas is copied through CopyTextureToReadable before saving, and the copy
            // is destroyed once the PNG is written.
            Texture2D inputTexture = CopyTextureToReadable(Resources.Load<Texture2D>(path));
            string texturePath = GetSpriteAtlasTexturePath(path); 
            TextureUtils.SaveTextureToFile(inputTexture, texturePath);
            GameObject.Destroy(inputTexture);
            ServiceLocator.Instance.Logger.LogDebug("Exported texture for sprite atlas " + path);
        }

        /// <summary>
        /// The copy goes through the GPU. RGBA32 keeps alpha, and there are no mipmaps.
        /// </summary>
        public static Texture2D CopyTextureToReadable(Texture2D texture)
        {
            // Create a temporary RenderTexture
            RenderTexture tmp = new RenderTexture(texture.width, texture.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);

            // Copy the texture into the RenderTexture
            RenderTexture.active = tmp;
            // ReadPixels below reads from the active RenderTexture, which is why tmp is made
            // active before the blit and reset to null afterwards.
            Graphics.Blit(texture, tmp);

            // Create a new Texture2D
            Texture2D resultTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);

            // Read the pixels from the RenderTexture into the new Texture2D
            resultTexture.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
            // Apply uploads the pixels read on the CPU side to the texture on the GPU.
            resultTexture.Apply();

            // Clean up
            RenderTexture.active = null;
            tmp.Release();
            // The temporary RenderTexture is released and destroyed here. The returned texture
            // belongs to the caller, who must destroy it.
            GameObject.Destroy(tmp);

            return resultTexture;
        }

        private static void ExportSpriteAtlasMeta(spriteLoader __instance, string path)
        {
            string metaPath = GetSpriteAtlasMetaPath(path);  
            string directoryPath = Path.GetDirectoryName(metaPath);
            // The folder is created when it does not exist, so the meta write can succeed in a
            // fresh location.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            TextureImporterMeta meta = CreateMetaForSpriteAtlas(__instance, path);
            string content = Serializer.Serialize(meta);
            File.WriteAllText(metaPath, content);
            ServiceLocator.Instance.Logger.LogDebug("Exported meta for sprite atlas " + path);
        }

        private static TextureImporterMeta CreateMetaForSpriteAtlas(spriteLoader __instance, string path)
        {
            TextureImporterMeta result = new TextureImporterMeta();
            List<SpriteMetaData> metaData = new List<SpriteMetaData>();
            // Keeps only sprites whose recorded source path equals this atlas path exactly. A key
            // that is absent from allSprites throws KeyNotFoundException.
            foreach(var pair in _spriteToFileMatch(__instance))
            {
                if (pair.Value != path) continue;
                Sprite sprite = _allSprites(__instance)[pair.Key];
                SpriteMetaData meta = new SpriteMetaData();
                meta.Name = sprite.name;
                // textureRect is the sprite's rectangle inside the atlas texture, in pixels.
                meta.Rect = sprite.textureRect;
                meta.InternalID = sprite.GetInstanceID();
                metaData.Add(meta);
            }
            result.Importer.SpriteSheet.Sprites = metaData.ToArray();
            return result;
        }

        private static void ImportSpriteAtlas(string path)
        {
            // A missing PNG ends the import without a message. The loaded texture is destroyed
            // right away.
            Texture2D texture = ImportSpriteAtlasTexture(path);
            if (texture == null) return;
            GameObject.Destroy(texture);
            TextureImporterMeta meta = ImportSpriteAtlasMeta(path);
            // If there is a PNG but no meta, a warning is logged and the import stops.
            if (meta == null)
            {
                ServiceLocator.Instance.Logger.LogWarning("Meta is missing for sprite atlas " + path);
                return;
            }
            ServiceLocator.Instance.Logger.LogInfo("Sprite atlas " + path + " imported.");
            // Logs the Data0 field of the meta's Guid at debug level.
            ServiceLocator.Instance.Logger.LogDebug($"Guid {meta.Guid.Data0}");
        }

        private static Texture2D ImportSpriteAtlasTexture(string path)
        {
            string texturePath = GetSpriteAtlasTexturePath(path);
            // Null tells ImportSpriteAtlas that there is no PNG for this atlas.
            if (!File.Exists(texturePath)) return null;
            return TextureUtils.LoadTextureFromFile(texturePath);
        }

        private static TextureImporterMeta ImportSpriteAtlasMeta(string path)
        {
            string metaPath = GetSpriteAtlasMetaPath(path);
            // Null tells ImportSpriteAtlas that the meta is missing, which it reports as a
            // warning.
            if (!File.Exists(metaPath)) return null;
            string content = File.ReadAllText(metaPath);
            // Parsed with the YamlSerialization Deserializer, the counterpart of the Serializer
            // used on export.
            return Deserializer.Deserialize<TextureImporterMeta>(content);
        }

        private static string GetSpriteAtlasTexturePath(string path)
        {
            // For example, "Sprites/AllTileSprites" maps to
            // StreamingAssets/Sprites/AllTileSprites.png.
            return Path.Combine("Stronghold Crusader Definitive Edition_Data/StreamingAssets/", path + ".png");
        }

        private static string GetSpriteAtlasMetaPath(string path)
        {
            // The meta file sits beside the PNG with the same base name, for example
            // .../Sprites/AllTileSprites.meta.
            return Path.Combine(Path.GetDirectoryName(GetSpriteAtlasTexturePath(path)), Path.GetFileNameWithoutExtension(path) + ".meta");
        }
    }
}
