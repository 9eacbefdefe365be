using System;
using System.IO;
using Xunit;

// The programs keep process-wide state (singletons, the thread pool, the pads), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each program's Content folder is copied under its own folder of the test output; the content
    /// manager reads under AppContext.BaseDirectory, so a test points that at the program it runs.
    /// </summary>
    public static class ProgramFolder
    {
        private static readonly string testOutput = AppContext.BaseDirectory;

        public static void use(string program)
        {
            AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", Path.Combine(testOutput, "programs", program) + Path.DirectorySeparatorChar);
        }
    }
}
