namespace AIFrameworkNET.Unity.Asset.Sprite;

/// <summary>
/// Where a sprite's pivot sits. It has no named members, so it is written as its number, as Unity
/// writes it.
/// </summary>
internal enum SpriteAlignment
{
}
