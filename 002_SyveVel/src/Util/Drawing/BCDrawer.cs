/*
 * Drawing contract: mesh parts are handed over singly, as a List, as a pooled linked list, or as a
 * whole mesh. Draw overloads render using GameTime, optionally with a transform and a shared
 * effect and parameter holder.
 */
using SyveVel.Effects;
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SyveVel.Util.Drawing
{
    public interface BCDrawer
    {
        void recieveMesh(BCMesh mesh);
        void recieveParts(List<BCMeshPart> parts);
        void recieveParts(BCPooledLinkedList<BCMeshPart> parts);
        void recievePart(BCMeshPart part);
        void Draw(GameTime time);
        void Draw(GameTime time, Matrix transform);
        void Draw(GameTime time, Matrix transform, BCEffect commonEffect, BCParameterHolder commonParameterHolder);
    }
}
