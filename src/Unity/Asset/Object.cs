/*
 * Empty root of these asset types; inside this namespace it takes the place of System.Object.
 */
namespace AIFrameworkNET.Unity.Asset
{
  internal class Object
  {
  }
}
