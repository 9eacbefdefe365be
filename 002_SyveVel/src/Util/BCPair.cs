/*
 * Holds two values of any types in public, writable fields; the parameterless constructor leaves
 * both at their defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util
{
    public class BCPair<A,B>
    {
        public A a;
        public B b;

        public BCPair()
        {

        }

        public BCPair(A a, B b)
        {
            this.a = a;
            this.b = b;
        }
    }
}
