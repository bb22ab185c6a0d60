/*
 * Renders a fixed 500 by 500 pixel container div holding a canvas, a loading bar and a warning
 * element for a Unity WebGL build. It keeps a reference to that div, along with a script path, for
 * subclasses. GetExtraArg packs a build root path and a serializer name into one object that can
 * be passed along with them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BlazorWith3d.Unity;

/// <summary>
/// Renderer Component - hosts the Unity WebGL canvas
/// </summary>
public class BaseUnityRenderer : ComponentBase
{
    /// <summary>
    /// This field is filled by the capture callback during rendering, so it holds no element until
    /// the first render has finished.
    /// </summary>
    protected ElementReference _containerElementReference;
    protected string _unityInitializationJsPath = "./_content/BlazorWith3d.Unity/unityInitialization.js";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "unity-container");
        builder.AddAttribute(2, "style", "width: 500px; height: 500px; position: relative; border: red 1px solid; user-select: none");
        // The same valueless attribute marks the container and every element in the inner markup,
        // so styles keyed to it reach all of them.
        builder.AddAttribute(3, "b-qjxyl8omyp");
        builder.AddElementReferenceCapture(4, value => {
            _containerElementReference = value;
        });
        builder.AddMarkupContent(5, "<canvas id=\"unity-canvas\" width=\"100\" height=\"100\" tabindex=\"-1\" b-qjxyl8omyp></canvas>\r\n    ");
        builder.AddMarkupContent(6, "<div id=\"unity-loading-bar\" b-qjxyl8omyp><div id=\"unity-logo\" b-qjxyl8omyp></div>\r\n        <div id=\"unity-progress-bar-empty\" b-qjxyl8omyp><div id=\"unity-progress-bar-full\" b-qjxyl8omyp></div></div></div>\r\n    <div id=\"unity-warning\" b-qjxyl8omyp></div>");
        builder.CloseElement();
    }

    /// <summary>
    /// The result is an anonymous object, so its property names come straight from the parameter
    /// names.
    /// </summary>
    protected object GetExtraArg(string unityBuildFilesRootPath, string serializerType)
    {
        return new { unityBuildFilesRootPath, serializerType };
    }
}
