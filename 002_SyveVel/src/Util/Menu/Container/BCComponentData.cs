/*
 * Record a container keeps for each child: the component, its layout data, the coordinates the
 * layout assigns, and its list node for direct removal.
 */
using System;
namespace SyveVel.Util.Menu.Container {

  public class BCComponentData {
    public BCComponent component;
    public Object locationData;
    public Microsoft.Xna.Framework.Vector4 relativeCoordinates;
    public System.Collections.Generic.LinkedListNode<BCComponentData> nodeInList;

    public BCComponentData(BCComponent component, Object locationData) {
      this.component = component;
      this.locationData = locationData;
    } 
  }

}
