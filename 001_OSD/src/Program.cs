/*
 * Program entry point: builds the engine with a game initializer, then runs it.
 */
using Insulin;
using Game;

namespace OSD
{
    static class Program
    {

        static void Main(string[] args)
        {
            // The using block disposes the engine once Run returns.
            using (INEngine engine = new INEngine(new GameInitializer(), "Content/gameAssets/whiteBackground"))
            {
                engine.Run();
            }
        }
    }
}
