/*
 * Pooled, time-limited lights. init creates a pool of 256 instances, and getAuxLight takes one and
 * resets every field. update ages a light once per engine update, using the engine's update
 * counter. Several holders can share one light: each registers with notifyAddition, and after
 * expiry each holder's update call counts one holder off, so the last one returns the light to the
 * pool. getLightData fades the light as its time runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight {
	public class INAuxLight<D> {
		private const int AUX_LIGHT_POOL_SIZE = 256;

		private Vector3 position;
		private float range;
		private float timeSpan;
		private float timeLeft;

		private float constantAttenuation;
		private float lineatAttenuation;
		private float cubicAttenuation;
		private Color color;

		private INScene<D> scene;
		private int addedCount;

		private long lastUpdate;
		private bool valid;

		private static BCObjectPool<INAuxLight<D>> auxLightPool;

		private INAuxLight() { }
		private static INAuxLight<D> createAuxLight() {
			return new INAuxLight<D>();
		}

		public static void init() {
			if(INAuxLight<D>.auxLightPool == null)
				INAuxLight<D>.auxLightPool = new BCObjectPool<INAuxLight<D>>(new BCObjectPool<INAuxLight<D>>.Factory(createAuxLight), AUX_LIGHT_POOL_SIZE);
		}
		public static void replentish() {
			BCPooledLinkedList<INAuxLight<D>> borrow = new BCPooledLinkedList<INAuxLight<D>>();
			// Pops one object for each count from the current free count up to 256, then pushes
			// all of them back; init must have run first.
			for(int i = auxLightPool.getFreeCount(); i < AUX_LIGHT_POOL_SIZE; i++)
				borrow.AddLast(auxLightPool.pop());

			while(borrow.Count() > 0) {
				auxLightPool.push(borrow.First().Value);
				borrow.Remove(borrow.First());
			}
		}
		public static void release() {
			INAuxLight<D>.auxLightPool = null;
		}

		public static INAuxLight<D> getAuxLight(Vector3 position, float range, float timeSpan, float constantAttenuation, float lineatAttenuation, float cubicAttenuation, Color color, INScene<D> scene) {
			INAuxLight<D> auxLight = INAuxLight<D>.auxLightPool.pop();

			auxLight.position = position;
			auxLight.range = range;
			auxLight.timeSpan = timeSpan;
			auxLight.timeLeft = timeSpan;

			auxLight.constantAttenuation = constantAttenuation;
			auxLight.lineatAttenuation = lineatAttenuation;
			auxLight.cubicAttenuation = cubicAttenuation;
			auxLight.color = color;

			auxLight.scene = scene;
			auxLight.addedCount = 0;

			// Starting lastUpdate at the current engine update means an update call within that
			// same engine update subtracts no time yet.
			auxLight.lastUpdate = INEngine.instance.currentUpdate;
			auxLight.valid = true;

			return auxLight;
		}


		public void notifyAddition() {
			addedCount++;
		}


		public bool update(GameTime time) {
			// Only the first call in a given engine update subtracts elapsed time, so a light
			// updated by several holders in one update ages once.
			lock(this) {
				if(lastUpdate < INEngine.instance.currentUpdate) {
					lastUpdate = INEngine.instance.currentUpdate;

					timeLeft -= (float)time.ElapsedGameTime.TotalSeconds;
					if(timeLeft < 0.0f) {
						valid = false;
					}
				}
			}


			// Once the light has expired, every update call decrements addedCount. After three
			// notifyAddition calls, the third update after expiry reaches zero, clears the scene
			// and pushes the light back to the pool.
			if(!valid) {
				if(System.Threading.Interlocked.Decrement(ref addedCount) == 0) {
					scene = null;
					INAuxLight<D>.auxLightPool.push(this);
				}
			}

			return valid;
		}

		public Vector3 getPosition() {
			return position;
		}
		public void getLightData(out float range, out float constantAttenuation, out float lineatAttenuation, out float cubicAttenuation, out Color color) {
			range = this.range;

			// timeLapsed is the fraction of life remaining and runs from 1 down to 0. For example,
			// 0.5 s left of 2 s gives 0.25. A light with no span does not fade.
			float timeLapsed = this.timeSpan > 0.0f ? this.timeLeft / this.timeSpan : 1.0f;
			// Dividing by the remaining fraction raises attenuation as the light fades, and the
			// EPSILON floor keeps it finite at zero. With 0.25 left, each term is four times its
			// configured value and the color is scaled to a quarter.
			constantAttenuation = this.constantAttenuation / Math.Max(timeLapsed, BCMathUtil.EPSILON);
			lineatAttenuation = this.lineatAttenuation / Math.Max(timeLapsed, BCMathUtil.EPSILON);
			cubicAttenuation = this.cubicAttenuation / Math.Max(timeLapsed, BCMathUtil.EPSILON);

			Vector3 tmp = this.color.ToVector3() * timeLapsed;
			color = new Color(tmp);
		}
	}
}
