// Stand-in for the script control's COM interop namespace (MSScriptControl): the device window only names it
// in a using. A namespace is seen in a referenced assembly only through a type, hence the empty internal one.
namespace MSScriptControl
{
    internal static class NamespaceHolder
    {
    }
}
