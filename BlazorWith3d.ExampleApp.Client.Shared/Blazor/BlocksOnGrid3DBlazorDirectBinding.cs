/*
 * Forwards each renderer call to a JavaScript object over JS interop, naming the JS function the
 * same as the C# method, and passes JS-initiated callbacks on to the controller. Call
 * SetTypescriptApp and SetEventHandler before any Invoke method or JS callback runs, because both
 * fields start as null. Raycast, perf-check and screen-to-world-ray results come back from JS as
 * the awaited return values.
 */
using BlazorWith3d.Shared;
using Microsoft.JSInterop;
namespace BlazorWith3d.ExampleApp.Client.Shared.Blazor;

[GenerateDirectBinding(typeof(IBlocksOnGrid3DController), typeof(IBlocksOnGrid3DRenderer))]
public class BlocksOnGrid3DBlazorDirectBinding : IBlocksOnGrid3DRenderer
{
    /// <summary>
    /// Set only through SetEventHandler; a JS callback that arrives before then throws a
    /// NullReferenceException.
    /// </summary>
    private IBlocksOnGrid3DController _eventHandler = null!;
    private IJSObjectReference _typescriptApp = null!;

    public void SetTypescriptApp(IJSObjectReference typescriptApp)
    {
        _typescriptApp = typescriptApp;
    }

    public void SetEventHandler(IBlocksOnGrid3DController eventHandler)
    {
        _eventHandler = eventHandler;
    }

    public ValueTask InitializeRenderer(RendererInitializationInfo msg)
        => _typescriptApp.InvokeVoidAsync("InitializeRenderer", msg);

    public ValueTask<RaycastResponse> InvokeRequestRaycast(RequestRaycast msg)
        => _typescriptApp.InvokeAsync<RaycastResponse>("InvokeRequestRaycast", msg);

    public ValueTask InvokeAddBlockTemplate(AddBlockTemplate msg)
        => _typescriptApp.InvokeVoidAsync("InvokeAddBlockTemplate", msg);

    public ValueTask InvokeAddBlockInstance(AddBlockInstance msg)
        => _typescriptApp.InvokeVoidAsync("InvokeAddBlockInstance", msg);

    public ValueTask InvokeRemoveBlockInstance(RemoveBlockInstance msg)
        => _typescriptApp.InvokeVoidAsync("InvokeRemoveBlockInstance", msg);

    public ValueTask InvokeRemoveBlockTemplate(RemoveBlockTemplate msg)
        => _typescriptApp.InvokeVoidAsync("InvokeRemoveBlockTemplate", msg);

    /// <summary>
    /// Sends three separate arguments instead of one message object, so the JS function receives
    /// them in this order: id, position, rotation.
    /// </summary>
    public ValueTask InvokeUpdateBlockInstance(int blockId, PackableVector2 position, float rotationZ)
        => _typescriptApp.InvokeVoidAsync("InvokeUpdateBlockInstance", blockId, position, rotationZ);

    public ValueTask InvokeTriggerTestToBlazor(TriggerTestToBlazor msg)
        => _typescriptApp.InvokeVoidAsync("InvokeTriggerTestToBlazor", msg);

    public ValueTask<PerfCheck> InvokePerfCheck(PerfCheck msg)
        => _typescriptApp.InvokeAsync<PerfCheck>("InvokePerfCheck", msg);

    public ValueTask<ScreenToWorldRayResponse> InvokeRequestScreenToWorldRay(RequestScreenToWorldRay msg)
        => _typescriptApp.InvokeAsync<ScreenToWorldRayResponse>("InvokeRequestScreenToWorldRay", msg);
    /// <summary>
    /// JSInvokable lets JavaScript that holds a reference to this object call the method by name;
    /// passing this lets the controller reply through the same binding.
    /// </summary>
    [JSInvokable]
    public ValueTask OnRendererInitialized(RendererInitialized msg) => _eventHandler.OnRendererInitialized(msg, this);
    [JSInvokable]
    public ValueTask<TestToBlazor> OnTestToBlazor(TestToBlazor msg) => _eventHandler.OnTestToBlazor(msg);

}
