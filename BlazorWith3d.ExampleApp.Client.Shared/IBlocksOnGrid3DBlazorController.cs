/*
 * Extends the controller contract so it can register and unregister the renderers it drives.
 */
namespace BlazorWith3d.ExampleApp.Client.Shared;

public interface IBlocksOnGrid3DBlazorController : IBlocksOnGrid3DController
{
    ValueTask AddRenderer(IBlocksOnGrid3DBlazorRenderer rendererApi);

    ValueTask RemoveRenderer(IBlocksOnGrid3DBlazorRenderer rendererApi);
}
