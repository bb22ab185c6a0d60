/*
 * Starts the Unity build once, after the first render, by importing the Unity initialization
 * script and passing it the container element the base renderer draws along with an extra argument
 * naming the serializer.
 */
using BlazorWith3d.Shared.Blazor;
using BlazorWith3d.Unity;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BlazorWith3d.ExampleApp.Components;

/// <summary>
/// Starts the Unity build that Program.cs serves under unity, in BaseUnityRenderer's container.
/// </summary>
public class UnityRenderer : BaseUnityRenderer
{
    [Inject]
    IJSRuntime JsRuntime { get; set; } = default!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Later renders return here, so the script is imported and the build started only once.
        if (!firstRender)
            return;

        var module = await JsRuntime.InvokeAsync<IJSObjectReference>("import", _unityInitializationJsPath);
        await module.InvokeVoidAsync("initializeUnity", _containerElementReference, GetExtraArg("unity", nameof(BlazorJsonBinaryApiSerializer)));
    }
}
