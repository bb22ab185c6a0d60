/*
 * Draws blocks on a grid as absolutely positioned HTML divs inside a 500x500 container. A
 * cascading parent controller drives it through the Invoke* messages. Templates hold sizes and an
 * optional 2D image, and instances hold positions and rotations. Adding, removing or moving an
 * instance re-renders, but template changes do not. On the first render the component loads a JS
 * module, registers with the parent and measures its container. From that it derives the scale and
 * offsets used for drawing and for screen/world conversion.
 */
using BlazorWith3d.ExampleApp.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;


namespace BlazorWith3d.ExampleApp.Client.HTML
{
    public class BlocksOnGridHTMLComponent : ComponentBase, IBlocksOnGrid3DRenderer, IBlocksOnGrid3DBlazorRenderer, IAsyncDisposable
    {
        [Inject]
        IJSRuntime JsRuntime { get; set; } = default!;

        [Inject]
        private ILogger<BlocksOnGridHTMLComponent> Logger { get; set; } = default!;

        /// <summary>
        /// Templates are keyed by id, so adding a template with an existing id replaces it; every
        /// instance's TemplateId must have a template here whenever the tree is built or a raycast
        /// runs.
        /// </summary>
        Dictionary<int, AddBlockTemplate> _templates = [];
        List<AddBlockInstance> _instances = [];

        Color _backgroundColor = Color.Azure;
        ElementReference _rendererContainerReference = default;

        /// <summary>
        /// Invariant culture keeps the decimal separator a dot, which CSS lengths and angles
        /// require in every locale.
        /// </summary>
        string ToStringCSS(float val) => val.ToString(CultureInfo.InvariantCulture);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "my-component");
            builder.AddAttribute(2, "style", "width: 500px; \r\n    height: 500px; \r\n    position: relative; \r\n    border: red 1px solid; \r\n    user-select: none; \r\n    background-color: " + ColorUtils.ToCss(_backgroundColor) + ";\r\n    overflow: hidden;");
            builder.AddAttribute(3, "b-qnimvsc923");
            builder.AddElementReferenceCapture(4, (value) => {
                _rendererContainerReference = value;
            }
            );

            // Z sizes are measured over all templates, not only the ones in use, so blocks are
            // shaded from dark (lowest) to light (tallest).
            if (_instances.Count > 0)
            {
                float min = _templates.Values.Select(o => o.Size.Z).Min();
                float span = _templates.Values.Select(o => o.Size.Z).Max() - min;

                var zeroColor = Color.FromArgb(60, 60, 60);
                var oneColor = Color.FromArgb(180, 180, 180);
                foreach((AddBlockInstance instance, AddBlockTemplate template) in _instances.Select(instance => (instance, _templates[instance.TemplateId])))
                {
                    // With a single height span is 0 and every block gets the light color; with
                    // heights 1 and 3, a block of height 2 gets mix 0.5, which blends 60 and 180
                    // into gray 120.
                    float mix = span == 0 ? 1 : (template.Size.Z - min) / span;
                    Color lerpedColor = ColorUtils.Lerp(zeroColor, oneColor, mix);

                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "class", "my-component");
                    // Position is the block center in world units, so half the size is subtracted
                    // to get the lower-left corner; with scale 50 and offset 5, a 2x2 block at
                    // (0,0) lands at left 200px, bottom 200px. A 2D image replaces the gray fill,
                    // and RotationZ is applied as CSS degrees.
                    builder.AddAttribute(7, "style", "user-select: none; \r\n                position: absolute; \r\n                width: " + ToStringCSS(template.Size.X * scale) + "px; \r\n                height: " + ToStringCSS(template.Size.Y * scale) + "px; \r\n                background-color: " + (string.IsNullOrEmpty(template.Visuals2dUri) ? ColorUtils.ToCss(lerpedColor) : "") + "; \r\n                left: " + ToStringCSS((instance.Position.X - template.Size.X / 2 + offsetX) * scale) + "px;\r\n                bottom: " + ToStringCSS((instance.Position.Y - template.Size.Y / 2 + offsetY) * scale) + "px;\r\n                background-image: " + (string.IsNullOrEmpty(template.Visuals2dUri) ? "" : $"url({template.Visuals2dUri})") + ";\r\n                background-size: contain;\r\n                rotate: " + ToStringCSS(instance.RotationZ) + "deg;");
                    builder.AddAttribute(8, "b-qnimvsc923");
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// These stay 0 until the first OnAfterRenderAsync measures the container, so blocks
        /// rendered earlier collapse to zero size.
        /// </summary>
        float canvasSizeX, canvasSizeY, scale, offsetX, offsetY;

        [CascadingParameter]
        public required IBlocksOnGrid3DBlazorController ParentApp { get; set; }

        IJSObjectReference jsInteropModule;

        IBlocksOnGrid3DController? _eventHandler;

        /// <summary>
        /// Setup runs only after the first render, because only then has the element reference to
        /// the container been captured.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == false)
            {
                await base.OnAfterRenderAsync(firstRender);
                return;
            }

            // The module must be loaded before GetBoundingClientRect, which calls into it.
            jsInteropModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import",
                       "./_content/BlazorWith3d.ExampleApp.Client.HTML/jsInterop.js"
                       );


            // Storing the parent before registering makes later InitializeRenderer calls able to
            // report back; calls arriving earlier skip that notification.
            _eventHandler = ParentApp;

            await ParentApp.AddRenderer(this);

            RectangleF rect = await GetBoundingClientRect(_rendererContainerReference);

            var universalSize = 10;

            // The smaller side spans 10 world units; for a 500x500 container scale is 50 px per
            // unit, the canvas is 10x10 and the origin sits at (5,5), the center.
            scale = MathF.Min(rect.Width / universalSize, rect.Height / universalSize);
            canvasSizeX = rect.Width / scale;
            canvasSizeY = rect.Height / scale;
            offsetX = canvasSizeX / 2;
            offsetY = canvasSizeY / 2;

            // Re-render so blocks added before measuring are redrawn with the new scale.
            this.StateHasChanged();

            await base.OnAfterRenderAsync(firstRender);
        }

        IBlocksOnGrid3DRenderer IBlocksOnGrid3DBlazorRenderer.RendererApi => this;
        ElementReference IBlocksOnGrid3DBlazorRenderer.RendererContainer => _rendererContainerReference;

        public async ValueTask DisposeAsync()
        {
            await ParentApp.RemoveRenderer(this);
        }

        private async ValueTask<RectangleF> GetBoundingClientRect(ElementReference elementReference)
        {
            return await jsInteropModule.InvokeAsync<RectangleF>("getBoundingClientRect", elementReference);
        }

        public async ValueTask InitializeRenderer(RendererInitializationInfo msg)
        {
            Logger.LogInformation("InitializeRenderer");

            _backgroundColor = msg.BackgroundColor.ToColor();
            this.StateHasChanged();

            // The parent is told that initialization finished only once the first render has set
            // the handler.
            if (_eventHandler != null)
                await _eventHandler.OnRendererInitialized(new RendererInitialized(), this);
        }

        /// <summary>
        /// Echoes the message unchanged, so the caller can time a round trip.
        /// </summary>
        public async ValueTask<PerfCheck> InvokePerfCheck(PerfCheck msg) => msg;

        public ValueTask InvokeAddBlockTemplate(AddBlockTemplate msg)
        {
            _templates[msg.TemplateId] = msg;

            return ValueTask.CompletedTask;
        }

        public ValueTask InvokeAddBlockInstance(AddBlockInstance msg)
        {
            _instances.Add(msg);
            this.StateHasChanged();

            return ValueTask.CompletedTask;
        }

        public ValueTask InvokeRemoveBlockInstance(RemoveBlockInstance msg)
        {
            // Removes every instance carrying that block id, not just the first.
            _instances.RemoveAll(o => o.BlockId == msg.BlockId);
            this.StateHasChanged();

            return ValueTask.CompletedTask;
        }

        public ValueTask InvokeRemoveBlockTemplate(RemoveBlockTemplate msg)
        {
            _templates.Remove(msg.TemplateId);

            return ValueTask.CompletedTask;
        }

        public ValueTask InvokeUpdateBlockInstance(int blockId, PackableVector2 position, float rotationZ)
        {
            // The instance is changed in place, and the re-render picks up the new position and
            // rotation.
            var instance = _instances.FirstOrDefault(o => o.BlockId == blockId);

            instance.Position = position;
            instance.RotationZ = rotationZ;
            this.StateHasChanged();

            return ValueTask.CompletedTask;
        }

        public async ValueTask<RaycastResponse> InvokeRequestRaycast(RequestRaycast msg)
        {
            // Only rays cast from height 10 straight down (direction within 0.01 of (0,0,-1)) are
            // supported, matching the rays built in InvokeRequestScreenToWorldRay.
            if (msg.Ray.Origin.Z != 10)
                throw new InvalidOperationException("Unsupported ray origin Z coordinate");

            var rayPos = new Vector3(msg.Ray.Origin.X, msg.Ray.Origin.Y, msg.Ray.Origin.Z);

            if (Vector3.DistanceSquared(new Vector3(msg.Ray.Direction.X, msg.Ray.Direction.Y, msg.Ray.Direction.Z), new Vector3(0, 0, -1)) > 0.0001)
                throw new InvalidOperationException("Unsupported ray direction");

            // Hits are tested against each block's unrotated box in X/Y. The first instance in
            // insertion order wins, even if a later overlapping block is taller.
            var hitObject = _instances.FirstOrDefault(i =>
            {
                var template = _templates[i.TemplateId];

                Vector2 objectRadius = new Vector2(template.Size.X, template.Size.Y) / 2;
                Vector2 objectPos = new Vector2(i.Position.X, i.Position.Y);

                (Vector2 start, Vector2 end) objectRangeBounds = (objectPos - objectRadius, objectPos + objectRadius);

                return rayPos.X >= objectRangeBounds.start.X && rayPos.Y >= objectRangeBounds.start.Y && rayPos.X <= objectRangeBounds.end.X && rayPos.Y <= objectRangeBounds.end.Y;
            });            

            // On a hit the returned Z is the block's height, its top surface; on a miss it stays
            // at the ray origin's 10 and the block id is 0.
            return new RaycastResponse()
            {
                IsBlockHit = hitObject != null,
                HitBlockId = hitObject?.BlockId ?? 0,
                HitWorld = new Vector3(rayPos.X, rayPos.Y, hitObject != null ? _templates[hitObject.TemplateId].Size.Z : rayPos.Z)
            };
        }

        public async ValueTask<ScreenToWorldRayResponse> InvokeRequestScreenToWorldRay(RequestScreenToWorldRay msg)
        {
            // The matrix maps world to screen: flip Y, shift by the offset, then scale. The
            // inverse divides by scale, subtracts the offset and flips Y. With scale 50 and offset
            // 5, screen (300,100) becomes (6,2), then (1,-3), then world (1,3). Before setup scale
            // is 0, so the inversion fails.
            if (!Matrix4x4.Invert(
                    Matrix4x4.Multiply(
                        Matrix4x4.Multiply(
                                Matrix4x4.CreateScale(new Vector3(1f, -1f, 1f)),
                                Matrix4x4.CreateTranslation(new Vector3(offsetX, offsetY, 0f))
                        ),
                        Matrix4x4.CreateScale(new Vector3(scale, scale, 1))
                    ), out var screenToWorld)
            )
            {
                throw new InvalidOperationException("Non invertable matrix");
            }

            // The ray starts at height 10 and points down. The transform leaves Z and the
            // direction unchanged, so the result fits InvokeRequestRaycast.
            var rayFrom = new Vector3(msg.Screen.X, msg.Screen.Y, 10);
            var rayDir = new Vector3(0, 0, -1);            

            rayFrom = Vector3.Transform(rayFrom, screenToWorld);
            rayDir = Vector3.TransformNormal(rayDir, screenToWorld);


            return new ScreenToWorldRayResponse()
            {
                Ray = new Ray(rayFrom, rayDir)
            };
        }


        public async ValueTask InvokeTriggerTestToBlazor(TriggerTestToBlazor msg)
        {
            await Task.Delay(1000); //Just for slow UI

            // A random id is sent to the handler, which must echo it back; any other id aborts
            // with an exception.
            int id = Random.Shared.Next();

            var result = await _eventHandler!.OnTestToBlazor(new TestToBlazor() { Id = id });

            if (result.Id != id)
                throw new InvalidOperationException();

            await JsRuntime.InvokeVoidAsync("console.log", "TriggerTestToBlazor is done");
        }
    }
}
