// Stand-in for the .NET Framework's System.Runtime.Remoting.Messaging.CallContext, which .NET 10
// lacks: the text template falls back to it for parameters missing from its Session. Nothing in
// the game sets logical call data, so none is found.
namespace System.Runtime.Remoting.Messaging
{
    public static class CallContext
    {
        public static object LogicalGetData(string name) => null;
    }
}
