/*
 * Lists the calls a controller makes on a renderer: adding and removing block templates and
 * instances, moving a block, and queries that return a result.
 */
namespace BlazorWith3d.ExampleApp.Client.Shared;

/// <summary>
/// The calls a controller makes on a renderer that draws blocks on a grid.
/// </summary>
public interface IBlocksOnGrid3DRenderer
{
    ValueTask InitializeRenderer(RendererInitializationInfo msg);
    ValueTask<PerfCheck> InvokePerfCheck(PerfCheck msg);
    ValueTask InvokeAddBlockTemplate(AddBlockTemplate msg);
    ValueTask InvokeAddBlockInstance(AddBlockInstance msg);
    ValueTask InvokeRemoveBlockInstance(RemoveBlockInstance msg);
    ValueTask InvokeRemoveBlockTemplate(RemoveBlockTemplate msg);
    /// <summary>
    /// Unlike the other calls, this takes the block id, position and Z rotation directly instead of
    /// a message.
    /// </summary>
    ValueTask InvokeUpdateBlockInstance(int blockId, PackableVector2 position, float rotationZ);
    /// <summary>
    /// Only this, the perf check and the screen-to-world ray call return a response.
    /// </summary>
    ValueTask<RaycastResponse> InvokeRequestRaycast(RequestRaycast msg);
    ValueTask<ScreenToWorldRayResponse> InvokeRequestScreenToWorldRay(RequestScreenToWorldRay msg);
    ValueTask InvokeTriggerTestToBlazor(TriggerTestToBlazor msg);
}
