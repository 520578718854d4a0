// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
namespace Marmat.Forms.Util
{
    // The callers only import this namespace (ContactControl.cs); nothing of it is used.
    internal static class UtilNamespace
    {
    }
}
