/*
 * Contract for objects driven by a scene: init, update with game time, removal, a change of scene,
 * event and ground-change handling, and reset.
 */
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel;
using SyveVel.Util;
using SyveVel.Util.Sort;
using SyveVel.Util.Sort.Octree;
using SyveVel.Environment;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Terrain;
using SyveVel.Environment.Camera;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Script;
using Insulin.Scene.Object;
using Insulin.Scene.Conditions;
using Insulin.Scene.Util;

namespace Insulin.Scene.Util {
	public interface INUpdateable<D> {
        void init();
		void onRemoval();
		void update(GameTime time);
		void onSetScene(INScene<D> newScene);
		void handleEvent(object gameEvent);
        /// <summary>
        /// Takes the new ground part, matching INGroundChangeListener.onGroundChange.
        /// </summary>
        void handleGroundChange(INScenePart<D> newGround);
		void reset();
	}
}
