/*
 * Combines several property scripts into one and answers each lookup from the first child, in
 * insertion order, that reports having the key. Every typed getter walks the child list the same
 * way: it asks hasKey and, on the first hit, returns that child's value. When no child has the key
 * the getter returns a fixed fallback value instead of throwing. Callers that must tell a miss
 * from a real value should call hasKey first. Writes go only to the first child.
 */
using SyveVel.Util;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SyveVel.Script
{
    public class BCCompositeScript : BCPropertyScript
    {
        private BCPooledLinkedList<BCPropertyScript> childScripts = new BCPooledLinkedList<BCPropertyScript>();

        public BCCompositeScript()
        {
        }

        /// <summary>
        /// Children are added in argument order, which sets lookup priority: an earlier script
        /// shadows a later one that defines the same key.
        /// </summary>
        public BCCompositeScript(params BCPropertyScript[] scripts)
        {
            for (int i = 0; i < scripts.Length; i++)
            {
                this.addScript(scripts[i]);
            }
        }

        /// <summary>
        /// Returns the list node so the caller can later pass it to removeScript. Appending places
        /// the new script last in lookup priority.
        /// </summary>
        public LinkedListNode<BCPropertyScript> addScript(BCPropertyScript script)
        {
            return this.childScripts.AddLast(script);
        }

        public void removeScript(LinkedListNode<BCPropertyScript> scriptNode)
        {
            this.childScripts.Remove(scriptNode);
        }

        /// <summary>
        /// True if any child has the key; a composite with no children answers false.
        /// </summary>
        public override bool hasKey(string key)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(key))
                {
                    return true;
                }
                child = child.Next;
            }
            return false;
        }

        public override bool getBoolean(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getBoolean(name);
                }
                child = child.Next;
            }
            // A missing key reads as false, which looks the same as a stored false.
            return false;
        }

        public override int getInt(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getInt(name);
                }
                child = child.Next;
            }
            // int.MaxValue marks a missing key.
            return int.MaxValue;
        }

        public override float getFloat(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getFloat(name);
                }
                child = child.Next;
            }
            // NaN marks a missing key. Test for it with float.IsNaN, since NaN never compares
            // equal to itself.
            return float.NaN;
        }

        public override Vector2 getVector2(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getVector2(name);
                }
                child = child.Next;
            }
            // A missing key gives NaN in every component, as do the Vector3 and Vector4 getters
            // below.
            return new Vector2(float.NaN, float.NaN);
        }

        public override Vector3 getVector3(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getVector3(name);
                }
                child = child.Next;
            }
            return new Vector3(float.NaN, float.NaN, float.NaN);
        }

        public override Vector4 getVector4(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getVector4(name);
                }
                child = child.Next;
            }
            return new Vector4(float.NaN, float.NaN, float.NaN, float.NaN);
        }

        override public string getString(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getString(name);

                }
                child = child.Next;
            }
            // A missing key gives null.
            return null;
        }

        public override Color getColor(string name)
        {
            LinkedListNode<BCPropertyScript> child = this.childScripts.First();
            while (child != null)
            {
                if (child.Value.hasKey(name))
                {
                    return child.Value.getColor(name);
                }
                child = child.Next;
            }
            // A missing key gives black, which looks the same as a stored black.
            return Color.Black;
        }

        /// <summary>
        /// Writes always target the first child, even when a later child currently supplies this
        /// key. If the first child still does not report the key after the write, reads keep
        /// returning the later child's value.
        /// </summary>
        public override void setValue(string name, string value)
        {
            this.childScripts.First().Value.setValue(name, value);
        }
    }
}
