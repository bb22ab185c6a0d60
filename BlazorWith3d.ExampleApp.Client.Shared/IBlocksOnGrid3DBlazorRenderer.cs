/*
 * Exposes a renderer's API and container element; Label defaults to the runtime type name.
 */
using Microsoft.AspNetCore.Components;

namespace BlazorWith3d.ExampleApp.Client.Shared;

public interface IBlocksOnGrid3DBlazorRenderer
{
    IBlocksOnGrid3DRenderer RendererApi { get; }
    ElementReference RendererContainer { get; }
    string Label => GetType().Name;
}
