/*
 * Casts an XML node to an element when it is one, and returns null for any other node kind or for
 * a null node.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace SyveVel.Util.Content
{
    public class BCXmlUtil
    {
        public static XmlElement getElement(XmlNode node)
        {
            if (node is XmlElement)
            {
                return(XmlElement)node;
            }
            return null;
        }
    }
}
