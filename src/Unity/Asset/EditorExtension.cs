/*
 * Asset type with no members; here Object means this namespace's class, not System.Object.
 */
namespace AIFrameworkNET.Unity.Asset
{
  internal class EditorExtension : Object
  {
  }
}
