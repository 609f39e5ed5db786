/*
 * YAML-mapped value types for an integer pair, a quaternion, three vector sizes and a rectangle,
 * with each property bound to a lowercase key through a YamlMember alias. RectF is a class, unlike
 * the others, and converts implicitly to and from Unity's Rect.
 */
using System;

using UnityEngine;

using YamlDotNet.Serialization;

namespace AIFrameworkNET.Unity.Asset.Math;

internal struct Int2Storage
{
    [YamlMember(Alias = "x")]
    public int X { get; set; }

    [YamlMember(Alias = "y")]
    public int Y { get; set; }
}

internal struct QuaternionF
{
    [YamlMember(Alias = "x")]
    public float X { get; set; }

    [YamlMember(Alias = "y")]
    public float Y { get; set; }

    [YamlMember(Alias = "z")]
    public float Z { get; set; }

    [YamlMember(Alias = "w")]
    public float W { get; set; }
}

internal class RectF
{
    /// <summary>
    /// Lets a deserializer create the instance first and set its properties afterwards.
    /// </summary>
    public RectF()
    {
    }

    public RectF(float x, float y, float width, float height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    [YamlMember(Alias = "x")]
    public float X { get; set; }

    [YamlMember(Alias = "y")]
    public float Y { get; set; }

    [YamlMember(Alias = "width")]
    public float Width { get; set; }

    [YamlMember(Alias = "height")]
    public float Height { get; set; }

    /// <summary>
    /// Written under serializedVersion with a default of 2. Neither Rect conversion reads or sets
    /// it, so a RectF converted from a Rect always carries 2.
    /// </summary>
    [YamlMember(Alias = "serializedVersion")]
    public int Version { get; set; } = 2;

    /// <summary>
    /// Copies the four fields by position; for example, Rect(1, 2, 3, 4) becomes a RectF with X 1,
    /// Y 2, Width 3 and Height 4.
    /// </summary>
    public static implicit operator RectF(Rect value)
    {
        return new RectF(value.x, value.y, value.width, value.height);
    }

    public static implicit operator Rect(RectF value)
    {
        return new Rect(value.X, value.Y, value.Width, value.Height);
    }
}

internal struct Vector2F
{
    [YamlMember(Alias = "x")]
    public float X { get; set; }

    [YamlMember(Alias = "y")]
    public float Y { get; set; }
}

internal struct Vector3F
{
    [YamlMember(Alias = "x")]
    public float X { get; set; }

    [YamlMember(Alias = "y")]
    public float Y { get; set; }

    [YamlMember(Alias = "z")]
    public float Z { get; set; }
}

internal struct Vector4F
{
    [YamlMember(Alias = "x")]
    public float X { get; set; }

    [YamlMember(Alias = "y")]
    public float Y { get; set; }

    [YamlMember(Alias = "z")]
    public float Z { get; set; }

    [YamlMember(Alias = "w")]
    public float W { get; set; }
}
