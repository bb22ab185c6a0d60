/*
 * Renders the example page with bUnit, faking the JS modules the HTML and Unity renderers import,
 * then drives the HTML renderer through its invoke methods. The tests check drawn styles, edits,
 * raycasts, screen-to-world rays, initialization failure, echo messages, the direct binding and
 * the Unity startup arguments. The constructor fixes the box at 500 x 500, which sets the scale
 * every style and ray check relies on, and stubs initializeUnity so the page's Unity renderer can
 * start. Styles are read back from the rendered divs' inline style attributes rather than from
 * renderer state.
 */
using System.Drawing;
using System.Text.Json;
using System.Text.RegularExpressions;
using BlazorWith3d.ExampleApp.Client.HTML;
using BlazorWith3d.ExampleApp.Client.Shared;
using BlazorWith3d.ExampleApp.Client.Shared.Blazor;
using BlazorWith3d.ExampleApp.Components;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Xunit;

namespace BlazorWith3d.Tests;

/// <summary>
/// Renders the app's page, which drives the HTML renderer inside a 500 x 500 box: scale 50, offset 5.
/// The page's scene: block 1 of template 1 (2 x 1, height 1) at 0,0; block 2 of template 2
/// (height 2) at -3,2; block 3 of template 3 (1 x 2, height 3) at 3,-2, rotated 30 degrees.
/// </summary>
public class BlocksOnGridPageTests : BunitContext
{
    readonly IRenderedComponent<BlocksOnGridPage> _page;
    readonly BlocksOnGridHTMLComponent _renderer;
    readonly BunitJSModuleInterop _unityModule;

    public BlocksOnGridPageTests()
    {
        // Every getBoundingClientRect call returns the 500 x 500 box; with scale 50 and offset 5
        // the page spans world x and y from -5 to 5.
        JSInterop.SetupModule("./_content/BlazorWith3d.ExampleApp.Client.HTML/jsInterop.js")
            .Setup<RectangleF>("getBoundingClientRect", _ => true).SetResult(new RectangleF(0, 0, 500, 500));
        _unityModule = JSInterop.SetupModule("./_content/BlazorWith3d.Unity/unityInitialization.js");
        _unityModule.SetupVoid("initializeUnity", _ => true).SetVoidResult();
        _page = Render<BlocksOnGridPage>();
        _renderer = _page.FindComponent<BlocksOnGridHTMLComponent>().Instance;
    }

    /// <summary>
    /// The style of the box first, then one per block, with white space folded.
    /// </summary>
    List<string> Styles() => _page.FindAll("div.my-component").Select(d => Regex.Replace(d.GetAttribute("style")!, @"\s+", " ")).ToList();

    [Fact]
    public void SceneIsDrawnPlacedAndShadedByHeight()
    {
        var styles = Styles();

        // The box itself plus one div for each of the three blocks.
        Assert.Equal(4, styles.Count);
        Assert.Contains("background-color: rgb(229, 242, 255);", styles[0]);
        // Block 1 is 2 x 1 at 0,0, giving width 2*50 = 100 and height 50; its center lands at
        // (0+5)*50 = 250, so left = 250 - 50 = 200 and bottom = 250 - 25 = 225. Gray rises 60 per
        // unit of height: 60, 120, 180.
        Assert.Contains("width: 100px; height: 50px; background-color: rgb(60, 60, 60);; left: 200px; bottom: 225px;", styles[1]);
        Assert.Contains("background-color: rgb(120, 120, 120);", styles[2]);
        // Block 3 is 1 x 2 at 3,-2, giving left = (3+5)*50 - 25 = 375 and bottom = (-2+5)*50 - 50
        // = 100; the rotation leaves these offsets unchanged.
        Assert.Contains("background-color: rgb(180, 180, 180);; left: 375px; bottom: 100px;", styles[3]);
        Assert.Contains("rotate: 30deg;", styles[3]);
    }

    [Fact]
    public async Task EditsMoveRemoveAndDrawImages()
    {
        // The edits change component state, so they run on the renderer's dispatcher through
        // InvokeAsync.
        await _page.InvokeAsync(async () =>
        {
            await _renderer.InvokeUpdateBlockInstance(1, new(1, 1), 45);
            await _renderer.InvokeRemoveBlockInstance(new RemoveBlockInstance { BlockId = 2 });
            await _renderer.InvokeAddBlockTemplate(new AddBlockTemplate { TemplateId = 4, Size = new(1, 1, 1), Visuals2dUri = "block.png" });
            await _renderer.InvokeAddBlockInstance(new AddBlockInstance { BlockId = 4, TemplateId = 4 });
        });
        var styles = Styles();

        Assert.Equal(4, styles.Count);
        // Block 1 moved to 1,1 keeps its 100 x 50 size, giving left = (1+5)*50 - 50 = 250 and
        // bottom = (1+5)*50 - 25 = 275.
        Assert.Contains("left: 250px; bottom: 275px;", styles[1]);
        Assert.Contains("rotate: 45deg;", styles[1]);
        // With block 2 removed, block 3 moves up to the second block div and the new block 4 takes
        // the last one.
        Assert.Contains("rotate: 30deg;", styles[2]);
        // A template with an image gets an empty background color and the image as its background.
        Assert.Contains("background-color: ;", styles[3]);
        Assert.Contains("background-image: url(block.png);", styles[3]);
    }

    [Fact]
    public async Task RaycastHitsMissesAndRefusesOtherRays()
    {
        var down = new PackableVector3(0, 0, -1);

        // Point 0.5,0.2 lies inside block 1's 2 x 1 footprint around 0,0, so the downward ray
        // stops on the block's top at height 1.
        var hit = await _renderer.InvokeRequestRaycast(new RequestRaycast { Ray = new(new(0.5f, 0.2f, 10), down) });
        // Point -4.5,-4.5 is clear of all three blocks, so this ray misses.
        var miss = await _renderer.InvokeRequestRaycast(new RequestRaycast { Ray = new(new(-4.5f, -4.5f, 10), down) });

        Assert.True(hit.IsBlockHit);
        Assert.Equal(1, hit.HitBlockId);
        Assert.Equal(new PackableVector3(0.5f, 0.2f, 1), hit.HitWorld);
        Assert.False(miss.IsBlockHit);
        Assert.Equal(0, miss.HitBlockId);
        Assert.Equal(new PackableVector3(-4.5f, -4.5f, 10), miss.HitWorld);
        // A ray from height 5 and a sideways ray are both refused with InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _renderer.InvokeRequestRaycast(new RequestRaycast { Ray = new(new(0, 0, 5), down) }).AsTask());
        await Assert.ThrowsAsync<InvalidOperationException>(() => _renderer.InvokeRequestRaycast(new RequestRaycast { Ray = new(new(0, 0, 10), new(0, 1, 0)) }).AsTask());
    }

    [Fact]
    public async Task ScreenPointsBecomeDownwardRays()
    {
        // Screen y runs opposite to world y: x = 250/50 - 5 = 0 and y = 5 - 250/50 = 0, and the
        // corner 0,0 maps to -5,5. The rays start at height 10 and point straight down.
        var center = await _renderer.InvokeRequestScreenToWorldRay(new RequestScreenToWorldRay { Screen = new(250, 250) });
        var corner = await _renderer.InvokeRequestScreenToWorldRay(new RequestScreenToWorldRay { Screen = new(0, 0) });

        Assert.Equal(new Ray(new(0, 0, 10), new(0, 0, -1)), center.Ray);
        Assert.Equal(new PackableVector3(-5, 5, 10), corner.Ray.Origin);
    }

    [Fact]
    public async Task InitializeRendererWaitsForTheControllersHandlerAndPassesOnItsFailure()
    {
        var handled = new TaskCompletionSource();
        // The renderer is rendered alone under a controller whose initialized handler waits on
        // handled, so InitializeRenderer cannot finish until the test settles that task.
        var renderer = Render<BlocksOnGridHTMLComponent>(p => p.AddCascadingValue<IBlocksOnGrid3DBlazorController>(new PendingController(handled.Task)));

        var initializing = renderer.InvokeAsync(() => renderer.Instance.InitializeRenderer(new RendererInitializationInfo()).AsTask());

        Assert.False(initializing.IsCompleted);
        // Failing the handler's task must surface as InitializeRenderer's own exception.
        handled.SetException(new InvalidOperationException());
        await Assert.ThrowsAsync<InvalidOperationException>(() => initializing);
    }

    /// <summary>
    /// A controller whose handler for an initialized renderer finishes with the given task.
    /// </summary>
    class PendingController(Task handled) : IBlocksOnGrid3DBlazorController
    {
        public ValueTask AddRenderer(IBlocksOnGrid3DBlazorRenderer rendererApi) => ValueTask.CompletedTask;

        public ValueTask RemoveRenderer(IBlocksOnGrid3DBlazorRenderer rendererApi) => ValueTask.CompletedTask;

        public ValueTask OnRendererInitialized(RendererInitialized msg, IBlocksOnGrid3DRenderer renderer) => new(handled);

        public ValueTask<TestToBlazor> OnTestToBlazor(TestToBlazor msg) => ValueTask.FromResult(msg);
    }

    [Fact]
    public async Task TestToBlazorRoundTripsThroughThePageAndPerfCheckEchoes()
    {
        // bUnit's strict interop needs this console.log call set up, and the TriggerTestToBlazor
        // round trip ends by logging this text.
        JSInterop.SetupVoid("console.log", "TriggerTestToBlazor is done").SetVoidResult();
        var perfCheck = new PerfCheck();

        await _renderer.InvokeTriggerTestToBlazor(new TriggerTestToBlazor());

        JSInterop.VerifyInvoke("console.log");
        // PerfCheck must hand back the very instance it was given.
        Assert.Same(perfCheck, await _renderer.InvokePerfCheck(perfCheck));
    }

    [Fact]
    public async Task DirectBindingForwardsCallsToTheScriptAndEventsToThePage()
    {
        var script = JSInterop.SetupModule("./app.js");
        // Loose mode lets the fake script answer any call with default results, so the binding can
        // be driven without setting up each call.
        script.Mode = JSRuntimeMode.Loose;
        var binding = new BlocksOnGrid3DBlazorDirectBinding();
        binding.SetTypescriptApp(await JSInterop.JSRuntime.InvokeAsync<IJSObjectReference>("import", "./app.js"));
        binding.SetEventHandler(_page.Instance);

        // This reaches the page as event handler, and the page answers by sending its three
        // templates and three instances through the binding; those six calls lead the recorded
        // list.
        await binding.OnRendererInitialized(new RendererInitialized());
        var reply = await binding.OnTestToBlazor(new TestToBlazor { Id = 9 });
        await binding.InitializeRenderer(new RendererInitializationInfo());
        await binding.InvokePerfCheck(new PerfCheck());
        await binding.InvokeRemoveBlockInstance(new RemoveBlockInstance());
        await binding.InvokeRemoveBlockTemplate(new RemoveBlockTemplate());
        await binding.InvokeUpdateBlockInstance(1, new(2, 3), 4);
        await binding.InvokeRequestRaycast(new RequestRaycast());
        await binding.InvokeRequestScreenToWorldRay(new RequestScreenToWorldRay());
        await binding.InvokeTriggerTestToBlazor(new TriggerTestToBlazor());

        Assert.Equal(9, reply.Id);
        Assert.Equal(
            [.. Enumerable.Repeat("InvokeAddBlockTemplate", 3), .. Enumerable.Repeat("InvokeAddBlockInstance", 3),
             "InitializeRenderer", "InvokePerfCheck", "InvokeRemoveBlockInstance", "InvokeRemoveBlockTemplate", "InvokeUpdateBlockInstance",
             "InvokeRequestRaycast", "InvokeRequestScreenToWorldRay", "InvokeTriggerTestToBlazor"],
            script.Invocations.Select(i => i.Identifier));
        // UpdateBlockInstance reaches the script as three separate arguments: the id, the position
        // and the rotation.
        Assert.Equal([1, new PackableVector2(2, 3), 4f], script.Invocations["InvokeUpdateBlockInstance"].Single().Arguments);
    }

    [Fact]
    public void UnityRendererDrawsItsCanvasAndStartsTheBuildInIt()
    {
        var container = _page.Find("div.unity-container");
        var arguments = _unityModule.VerifyInvoke("initializeUnity").Arguments;

        Assert.NotNull(container.QuerySelector("canvas#unity-canvas"));
        Assert.NotNull(container.QuerySelector("#unity-loading-bar #unity-progress-bar-full"));
        // The script must receive the element reference of the very container that holds the
        // canvas and the loading bar.
        Assert.Equal(container.GetAttribute("blazor:elementReference"), ((ElementReference)arguments[0]!).Id);
        // The extra argument is compared as Web-style JSON, the camelCase form it takes when
        // crossing JS interop.
        Assert.Equal("{\"unityBuildFilesRootPath\":\"unity\",\"serializerType\":\"BlazorJsonBinaryApiSerializer\"}", JsonSerializer.Serialize(arguments[1], JsonSerializerOptions.Web));
    }
}
