/*
 * Wraps the game's first load in a LoadTask so it can be passed to whatever runs load tasks. load
 * only forwards to the game's initialLoad, so all the real loading work and its order live in that
 * method.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SyveVel;
using SyveVel.Common;
using SyveVel.Environment;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Light;
using SyveVel.Environment.Particles;
using SyveVel.Environment.Particles.Parts;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Dynamic;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Util.FileSystem;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Particles.Initializers;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Container.LayoutManager;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.RenderStates;
using SyveVel.Util.Sort.Graph;
using SyveVel.Util.Menu.Texture;
using Starter.Match.Players;
using Starter.Match.Players.Controls;
using Starter.Match.Maze;
using Starter.Match.Items.Homing;
using Starter.Match.Items.Homing.Rewind;
using Starter.Menu;
using Starter.Match;
using Starter.Match.Items;
using SyveVel.Common.Bounding;
using Microsoft.Xna.Framework.GamerServices;
using Starter.Load;

namespace Starter
{
    public class InitialLoadTask : LoadTask
    {
        /// <summary>
        /// Game whose initialLoad is called; set once by the constructor and never replaced.
        /// </summary>
        Game1 game1;
        public InitialLoadTask(Game1 game1)
        {
            this.game1 = game1;
        }

        /// <summary>
        /// Runs on the caller's thread with no error handling, so any exception from initialLoad
        /// reaches whoever runs this task.
        /// </summary>
        public void load()
        {
            game1.initialLoad();
        }

    }
}
