/*
 * Keeps one shared background that init creates from a graphics device, and instance stays null
 * until init runs. The constructor first takes the environment cube map, then builds a 7x7x7 maze
 * with it.
 */
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Maze;

namespace Starter
{
    public class CommonBackground
    {
        public TextureCube environment;
        public LogicMaze backgoundMaze;

        public static CommonBackground instance;

        public static void init(GraphicsDevice device)
        {
            instance = new CommonBackground(device);
        }
        
        private CommonBackground(GraphicsDevice device)
        {
            this.environment = BackgroundManager.instane.getBackground();

            this.backgoundMaze = new LogicMaze(7, 7, 7, environment, false, device);
        }
    }
}
