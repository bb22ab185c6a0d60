namespace BlazorWith3d.Shared;

/// <summary>
/// Marks a binding class that forwards the api calls to a script object and the script's events
/// to an event handler. The marked classes are written by hand; no generator reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class GenerateDirectBindingAttribute : Attribute
{
    public GenerateDirectBindingAttribute(Type eventHandlerType, Type apiType)
    {
    }
}
