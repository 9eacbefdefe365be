/*
 * Queues texture components for a batched menu draw. registerForDraw resolves each component's
 * colour and texture, caps its alpha and stores the result in pooled draw data. draw renders the
 * queue inside a transparency render state and a texture-drawer begin/end pair, returning every
 * entry to the pool. instance stays null until init is called.
 */
using System;
using SyveVel.Common;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.RenderStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SyveVel.Util.Menu.Texture {
	public class BCTextureComponentDrawer : BCComponentDrawer {

		// singleton
		public static BCTextureComponentDrawer instance;
		/// <summary>
		/// Only the first call creates the drawer; later calls, even with another device, keep the
		/// existing one.
		/// </summary>
		public static void init(GraphicsDevice device) {
			if (instance == null) {
				instance = new BCTextureComponentDrawer(device); 
			}
		}

		private GraphicsDevice device;
		private BCTextureDrawer textureDrawer;
		private BCPooledLinkedList<BCTextureDrawData> toDraw = new BCPooledLinkedList<BCTextureDrawData>();
		private BCTransparencyRenderStrategy transparency = new BCTransparencyRenderStrategy(false);

		private BCTextureComponentDrawer(GraphicsDevice device) {
			this.device = device;
			textureDrawer = new BCTextureDrawer(device, new BCSampler("LINEAR","LINEAR","LINEAR", "4", "CLAMP", "CLAMP", "0xffffffff"));
		}

		public override void registerForDraw(BCComponent component, Vector4 relativeCoordinates, float maxAlpha, float selectionStatus) {
			// The cast throws for any component that is not a BCTextureComponent.
			var textureComponent = (BCTextureComponent) component;
			Color color;
			Texture2D texture;
			textureComponent.getDrawData(selectionStatus, out color, out texture);

			if (texture != null) {
				// The alpha is capped at 255 × maxAlpha: with color.A 200 and maxAlpha 0.5 the cap
				// is (byte)127.5 = 127, so A becomes 127. A maxAlpha at or below EPSILON forces 0,
				// and such entries are never queued.
				color.A = System.Math.Min(color.A, maxAlpha > BCMathUtil.EPSILON ? (byte) (255 * maxAlpha) : (byte) 0);
				if (color.A > 0) {
					var drawData = BCTextureDrawData.getInstance();
					drawData.drawCoordinates = relativeCoordinates;
					drawData.color = color;
					drawData.texture = texture;
					toDraw.AddLast(drawData);
				}
			}
		}
		
		public override void draw(GameTime gameTime) {
			transparency.push(device);
			textureDrawer.begin();
			// The loop drains the queue, so each registration is drawn once; its draw data goes
			// back to the pool before its node is removed.
			while (toDraw.Count() > 0) {
				var node = toDraw.First();
				var drawData = node.Value;
				textureDrawer.setColorBase(drawData.color);
				// X and Y of the registered coordinates go in as the first vector, and Z and W as
				// the second.
				textureDrawer.drawTextureNested(drawData.texture, new Vector2(drawData.drawCoordinates.X, drawData.drawCoordinates.Y), new Vector2(drawData.drawCoordinates.Z, drawData.drawCoordinates.W));
				drawData.dispose();
				toDraw.Remove(node);
			}
			textureDrawer.end();
			transparency.pop(device);
		}

		private class BCTextureDrawData {
			public Texture2D texture;
			public Color color;
			public Vector4 drawCoordinates;

			private static BCObjectPool<BCTextureDrawData> drawDataPool = new BCObjectPool<BCTextureDrawData>(createTextureDrawData);
			private static BCTextureDrawData createTextureDrawData() {
				return new BCTextureDrawData();
			}

			private BCTextureDrawData() {}

			public static BCTextureDrawData getInstance() {
				BCTextureDrawData obj;
				lock (drawDataPool) {
				 	obj = drawDataPool.pop();
				}
				return obj;
			}

			public void dispose() {
				lock (drawDataPool) {
					drawDataPool.push(this);
				}
			}
		}
	}
}
