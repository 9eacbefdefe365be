// Stand-in for XNA Framework 3.1: Xbox 360-only system calls, which do nothing on this host.
namespace System.Threading
{
    public static class XboxThreadExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads) { }
    }
}
