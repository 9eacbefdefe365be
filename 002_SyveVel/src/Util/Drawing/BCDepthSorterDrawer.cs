/*
 * Collects mesh parts into a list ordered by their bounding volume's distance to a center point
 * and draws them in that order: each with its own effect, batched by effect, under one shared
 * effect, or as their bounding volumes. The distance is computed when a part is received, so
 * setCenter must be called before parts are added, and reset empties the list. Parts with no
 * bounding volume are never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Sort.List;
using SyveVel.Environment.Mesh;
using SyveVel.Effects;
using SyveVel.Util.GlobalInfo;
using SyveVel.Common.Bounding;

namespace SyveVel.Util.Drawing
{
    public class BCDepthSorterDrawer : BCDrawer
    {
        private GraphicsDevice device;
        /// <summary>
        /// Parts keyed by their distance to center.
        /// </summary>
        private BCSortedIndexedList<BCMeshPart> objects;
        private Vector3 center;

        /// <summary>
        /// The batched Draw takes groups from this pool and returns them to it.
        /// </summary>
        private BCObjectPool<BCEffectGroup> effectGroupPool = new BCObjectPool<BCEffectGroup>(groupCreator);
        private BCPooledLinkedList<BCEffectGroup> effectGroups = new BCPooledLinkedList<BCEffectGroup>();

        public BCDepthSorterDrawer(GraphicsDevice device, int log2Size, float max)
        {
            this.device = device;
            objects = new BCSortedIndexedList<BCMeshPart>(log2Size,max);
        }

        public void setCenter(Vector3 center)
        {
            this.center = center;
        }

        //Depth sorted mesh part
        public void recieveMesh(BCMesh mesh)
        {
            for (int i = 0; i < mesh.getPartCount(); i++)
            {
                if (mesh.getPart(i).bounding != null)
                {
                    // Each part's distance is measured from the center as it is at this moment.
                    objects.add(mesh.getPart(i),mesh.getPart(i).bounding.getDistance(center));
                }
            }
        }

        public void recieveParts(List<BCMeshPart> parts)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].bounding != null)
                {
                    objects.add(parts[i], parts[i].bounding.getDistance(center));
                }
            }
        }

        public void recieveParts(BCPooledLinkedList<BCMeshPart> parts)
        {
            for (LinkedListNode<BCMeshPart> node = parts.First(); node!=null; node=node.Next)
            {
                if (node.Value.bounding != null)
                {
                    objects.add(node.Value, node.Value.bounding.getDistance(center));
                }
            }
        }

        public void recievePart(BCMeshPart part)
        {
            if (part.bounding != null)
            {
                objects.add(part, part.bounding.getDistance(center));
            }
        }

        public void reset()
        {
            objects.reset();
        }

        public void Draw(GameTime time)
        {
            // Each part draws itself with its own effect, in list order.
            objects.restart();
            while (objects.advance())
            {
                objects.get().Draw(time);
            }
        }

        private class BCEffectGroup
        {
            public BCEffect effect;
            public BCMeshPart parameterHolder;
            public BCPooledLinkedList<BCMeshPart> parts = new BCPooledLinkedList<BCMeshPart>();
        }

        private static BCEffectGroup groupCreator()
        {
            return new BCEffectGroup();
        }

        public void Draw(GameTime gameTime, Matrix commonTransform)
        {
            objects.restart();

            BCEffectGroup group = null;
            BCMeshBase currentMesh = null;
            BCEffect currentEffect = null;

            while(objects.advance()){
                // A new group starts whenever the effect or the parent mesh differs from the
                // previous part's, so only consecutive runs merge: parts with (e1,m1), (e1,m1),
                // (e2,m1), (e1,m1) form three groups, which keeps the sorted draw order.
                if(objects.get().effect != currentEffect || objects.get().parent != currentMesh){
                    currentMesh = objects.get().parent;
                    currentEffect = objects.get().effect;
                    

                    group = effectGroupPool.pop();
                    group.effect = currentEffect;
                    // The first part of each group supplies the parameters fed to the group's
                    // effect.
                    group.parameterHolder = objects.get();
                    effectGroups.AddLast(group);
                }
                group.parts.AddLast(objects.get());
            }

            BCEffectGroup g;
            while (effectGroups.Count() > 0)
            {
                g = effectGroups.First().Value;
                currentEffect = g.effect;
                BCGlobalInfo.instance.setMatrix(0,commonTransform);
                // The effect is fed once per group, from the group's first part.
                currentEffect.updateFeed(g.parameterHolder);
                currentEffect.getEffect().CommitChanges();
                currentEffect.getEffect().Begin();
                LinkedListNode<BCMeshPart> currentNode;
                EffectPassCollection passes = currentEffect.getEffect().CurrentTechnique.Passes;
                for (int i = 0; i < passes.Count; i++)
                {
                    passes[i].Begin();
                    // Every part of the group is drawn in each pass of the effect.
                    for (currentNode = g.parts.First(); currentNode!=null; currentNode=currentNode.Next)
                    {
                        currentNode.Value.noEffectDraw(gameTime);
                    }
                    passes[i].End();
                }
                // The group's part list is emptied before the group returns to the pool, so reuse
                // starts with no parts.
                g.parts.clear();
                currentEffect.getEffect().End();
                effectGroups.Remove(effectGroups.First());
                effectGroupPool.push(g);
            }
        }

        /// <summary>
        /// Draws every part under one shared effect fed once from the given holder; each pass walks
        /// the whole list again.
        /// </summary>
        public void Draw(GameTime time, Matrix commonTransform, BCEffect commonEffect, BCParameterHolder commonParameterHolder)
        {
            BCGlobalInfo.instance.setMatrix(0, commonTransform);
            commonEffect.updateFeed(commonParameterHolder);
            commonEffect.getEffect().CommitChanges();
            commonEffect.getEffect().Begin();
            EffectPassCollection passes = commonEffect.getEffect().CurrentTechnique.Passes;
            for (int i=0;i<passes.Count;i++)
            {
                passes[i].Begin();
                objects.restart();
                while (objects.advance())
                {
                    objects.get().noEffectDraw(time);
                }
                passes[i].End();
            }
            commonEffect.getEffect().End();
        }

        public void DrawBoundings(GameTime time)
        {
            objects.restart();
            // Draws a red gradient: the first part's bounding is drawn at 255, and each next one
            // is darker by 255 divided by the list size. Every stored part's bounding must be a
            // BCDrawableBounding, or the cast throws.
            float color = 255;
            while (objects.advance())
            {
                ((BCDrawableBounding)objects.get().bounding).prepareForDrawing(device,new Color((byte)color,(byte)0,(byte)0));
                color -= (255/objects.getSize());
                ((BCDrawableBounding)objects.get().bounding).Draw(time);
            }
        }
    }
}
