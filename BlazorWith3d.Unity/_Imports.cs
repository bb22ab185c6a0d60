/*
 * Sets namespace-wide using directives for the component library, alongside an empty _Imports
 * class whose Execute method does nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.JSInterop;
using static Microsoft.AspNetCore.Components.Web.RenderMode;
using BlazorWith3d.Unity;

namespace BlazorWith3d.Unity
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
