/*
 * Asset type with no members, beneath EditorExtension and Object.
 */
namespace AIFrameworkNET.Unity.Asset
{
  internal class NamedObject : EditorExtension
  {
  }
}
