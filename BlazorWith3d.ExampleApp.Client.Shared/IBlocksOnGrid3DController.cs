namespace BlazorWith3d.ExampleApp.Client.Shared;

/// <summary>
/// The events a renderer raises back to its controller.
/// </summary>
public interface IBlocksOnGrid3DController
{
    ValueTask OnRendererInitialized(RendererInitialized msg, IBlocksOnGrid3DRenderer renderer);

    ValueTask<TestToBlazor> OnTestToBlazor(TestToBlazor msg);
}
