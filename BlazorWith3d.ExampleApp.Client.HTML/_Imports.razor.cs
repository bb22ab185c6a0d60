/*
 * Declares a class whose only method, Execute, has an empty body.
 */
namespace BlazorWith3d.ExampleApp.Client.HTML
{
    public class _Imports
    {
        protected void Execute()
        {
            
        }
    }
}
