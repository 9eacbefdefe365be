/*
 * Visits mesh parts and, for each one whose effect is a BCDynamicEffect, plugs the stored function
 * in at desiredPos and registers the feeder when one is set. Parts with any other effect are left
 * unchanged.
 */
using System;
using SyveVel.Effects;
using SyveVel.Effects.Composer;

namespace SyveVel.Environment.Mesh.Visitors
{
	public class BCDynamicEffectVisitor : BCMeshPartVisitor
	{
		public BCFunction toPlug;
		public BCEffectFeeder feeder;
		public int desiredPos;
		
		public BCDynamicEffectVisitor()
		{
		}
		
		public BCDynamicEffectVisitor(BCFunction toPlug, BCEffectFeeder feeder, int desiredPos)
		{
			this.toPlug = toPlug;
			this.feeder = feeder;
			this.desiredPos = desiredPos;
		}
		
		public void visit(BCMeshPart visited)
		{
			BCDynamicEffect effect = visited.effect as BCDynamicEffect;
			if (effect!=null) {
				effect.pluginFunction(toPlug, desiredPos);
				if (feeder!=null) {
					effect.addFeeder(feeder);
				}
			}
		}
	}
}
