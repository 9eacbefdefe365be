/*
 * Holds two dictionaries from string keys to display conditions of the same D; both are created
 * empty with each manager.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows;
using SyveVel.Script;

namespace Insulin.Scene.Conditions {
	public class INConditionManager<D> {
		private Dictionary<string, INDisplayCondition<D>> conditionDictionary = new Dictionary<string, INDisplayCondition<D>>();
		private Dictionary<string, INDisplayCondition<D>> conditionList = new Dictionary<string, INDisplayCondition<D>>();
	}
}
