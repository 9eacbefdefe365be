namespace Starter
{
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, when the game loop ends.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
