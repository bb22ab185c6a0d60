/*
 * Defines the data exchanged between a Blazor controller and a 3D renderer: small record structs
 * for colors, vectors and rays, plus one class per request, response or event. Most classes hold
 * only plain properties, and several empty ones act as bare signals whose arrival is the whole
 * message. Requests pair with responses by name, such as RequestRaycast with RaycastResponse.
 */
using System.Drawing;
using System.Numerics;

namespace BlazorWith3d.ExampleApp.Client.Shared;

// The messages cross JS interop as JSON, so they carry public get/set properties.

/// <summary>
/// Channels go from 0 to 1.
/// </summary>
public record struct PackableColor(float R, float G, float B)
{
    /// <summary>
    /// Each 0–1 channel is scaled by 255 and truncated, so 0.5 gives 127; a channel outside 0–1
    /// yields a component outside 0–255, which Color.FromArgb rejects by throwing.
    /// </summary>
    public readonly Color ToColor() => Color.FromArgb((int)(R * 255), (int)(G * 255), (int)(B * 255));
}

public record struct PackableVector2(float X, float Y);

public record struct PackableVector3(float X, float Y, float Z)
{
    /// <summary>
    /// Lets a System.Numerics Vector3 be passed wherever a message expects a PackableVector3,
    /// copying its three components.
    /// </summary>
    public static implicit operator PackableVector3(Vector3 v) => new(v.X, v.Y, v.Z);
}

public record struct Ray(PackableVector3 Origin, PackableVector3 Direction);

public class RendererInitializationInfo
{
    public PackableColor BackgroundColor { get; set; }
}

public class RendererInitialized;

public class PerfCheck;

public class TriggerTestToBlazor;

public class TestToBlazor
{
    public int Id { get; set; }
}

public class AddBlockTemplate
{
    public int TemplateId { get; set; }
    public PackableVector3 Size { get; set; }
    public string? Visuals2dUri { get; set; }
}

/// <summary>
/// A class, because a renderer keeps it and changes it in place.
/// </summary>
public class AddBlockInstance
{
    public int BlockId { get; set; }
    public int TemplateId { get; set; }
    public PackableVector2 Position { get; set; }
    public float RotationZ { get; set; }
}

public class RemoveBlockInstance
{
    public int BlockId { get; set; }
}

public class RemoveBlockTemplate
{
    public int TemplateId { get; set; }
}

public class RequestRaycast
{
    public Ray Ray { get; set; }
}

public class RaycastResponse
{
    /// <summary>
    /// HitBlockId means something only when IsBlockHit is true; the page tests read 0 on a miss,
    /// with HitWorld left at the ray origin.
    /// </summary>
    public bool IsBlockHit { get; set; }
    public int HitBlockId { get; set; }
    public PackableVector3 HitWorld { get; set; }
}

public class RequestScreenToWorldRay
{
    public PackableVector2 Screen { get; set; }
}

public class ScreenToWorldRayResponse
{
    public Ray Ray { get; set; }
}
