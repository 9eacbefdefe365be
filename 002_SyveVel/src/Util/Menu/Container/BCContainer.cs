/*
 * Component that holds child components and arranges them through a replaceable layout manager.
 * Children are kept both in an insertion-ordered pooled list, which sets update, draw and layout
 * order, and in a dictionary keyed by component ID for lookups. Adding, removing, querying and
 * layout run under a lock on the container, while per-frame propagation walks the list without it.
 * Most overrides apply the change to the container itself and then to every child, recursing
 * through nested containers. Only the root container, the one with no parent container, drives the
 * layout managers' per-frame updates down the whole tree.
 */
namespace SyveVel.Util.Menu.Container {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using SyveVel.Util.Menu.Container.LayoutManager;
  using SyveVel.Util.Menu.Control.Events;

  /// <summary>
  /// Es un componente, pero que permite almacenar otros componentes y asi poder crear layouts en de ellos.
  /// </summary>
  public class BCContainer : BCComponent {

    private BCLayoutManager layoutManager;
    /// <summary>
    /// Both collections must describe the same children; the list node stored in each
    /// BCComponentData lets removal skip a search.
    /// </summary>
    private BCPooledLinkedList<BCComponentData> componentsList = new BCPooledLinkedList<BCComponentData>();
    private Dictionary<String, BCComponentData> componentsDictionary = new Dictionary<String, BCComponentData>();

    /// <summary>
    /// The container itself starts with relative size 1×1; its real size comes from the layout
    /// manager.
    /// </summary>
    public BCContainer(BCLayoutManager layoutManager) : base(null, 1f, 1f) {
      this.setLayoutManager(layoutManager);
    }

    public void setLayoutManager(BCLayoutManager layoutManager) {
      lock (this) {     
        this.layoutManager = layoutManager;
      }
    }

    public void addComponent(BCComponent component) {
      this.addComponent(component, null);
    }

    /// <summary>
    /// A second component with the same ID makes Dictionary.Add throw. The child is told its
    /// container so that it no longer behaves as a root.
    /// </summary>
    public void addComponent(BCComponent component, Object locationData) {
      lock (this) {     
        BCComponentData data = new BCComponentData(component, locationData);
        data.nodeInList = this.componentsList.AddLast(data);
        this.componentsDictionary.Add(component.getID(), data);      
        component.setContainer(this);
      }
    }

    /// <summary>
    /// The stored list node lets the entry be unlinked without a list walk, and the component is
    /// detached by setting its container to null.
    /// </summary>
    public void removeComponent(BCComponent component) {
      lock (this) {     
        BCComponentData data =  BCGeneralUtil.getValues<BCComponentData>(this.componentsDictionary, component.getID());
        this.componentsList.Remove(data.nodeInList);
        this.componentsDictionary.Remove(component.getID());
        component.setContainer(null);
      }
    }

    public bool hasComponent(BCComponent component) {
      lock (this) {          
        return (BCGeneralUtil.getValues<BCComponentData>(this.componentsDictionary, component.getID()) != null);
      }
    }

    #region Override Methods
    /// <summary>
    /// Rebuilds the manager from scratch in list order. Nested containers are rebuilt before being
    /// added, so every level reflects the current children. Child locks are not taken during this
    /// recursion.
    /// </summary>
    private void resetLayoutComponents() {
      layoutManager.clear();
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        if (node.Value.component is BCContainer) {
          ((BCContainer)node.Value.component).resetLayoutComponents();
        }
        layoutManager.addComponent(node.Value);
      }
    }

    /// <summary>
    /// The whole tree's managers are rebuilt before the layout is computed, so children added since
    /// the last layout are placed.
    /// </summary>
    public virtual void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates) {
      lock (this) {     
        resetLayoutComponents();
        layoutManager.layoutComponents(mainViewport, relativeCoordinates);
      }
    }

    public override Vector2 getRelativePreferredSize(Viewport mainViewport) {
      lock (this) {     
        return layoutManager.getRelativePreferedSize(mainViewport);
      }
    }

    /// <summary>
    /// Children update first. The layout pass then runs only from the root, so each manager in the
    /// tree updates once per frame and not once per level.
    /// </summary>
    public override void update(GameTime gameTime) {
      base.update(gameTime);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.update(gameTime);
      }
      if (this.container == null) this.updateLayoutManager(gameTime);
    }

    private void updateLayoutManager(GameTime gameTime) {
      this.layoutManager.update(gameTime);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        if (node.Value.component is BCContainer) {
          ((BCContainer)node.Value.component).updateLayoutManager(gameTime);
        }
      }
    }

    /// <summary>
    /// Each child is registered with the coordinates stored in its own BCComponentData, not with
    /// the container's coordinates.
    /// </summary>
    public override void registerForDraw(Vector4 relativeCoordinates) {
      base.registerForDraw(relativeCoordinates);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.registerForDraw(node.Value.relativeCoordinates);
      }
    }
    
    /// <summary>
    /// Like the overrides below, this applies the value to the container and then to each child in
    /// insertion order, which reaches nested containers recursively.
    /// </summary>
    public override void setMaxAlpha(float maxAlpha) {
      base.setMaxAlpha(maxAlpha);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.setMaxAlpha(maxAlpha);
      }
    }

    public override void select() {
      base.select();
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.select();
      }
    }

    public override void unselect() {
      base.unselect();
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.unselect();
      }
    }

    public override void setUseTransition(bool useTransition) {
      base.setUseTransition(useTransition);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.setUseTransition(useTransition);
      }
    }

    /// <summary>
    /// The same focus event object is passed to this container and to every descendant.
    /// </summary>
    public override void fireFocusEvent(BCFocusEvent focusEvent) {
      base.fireFocusEvent(focusEvent);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.fireFocusEvent(focusEvent);
      }
    }

    public override void fireGamePadActivationEvent(BCGamePadEvent gamePadEvent) {
      base.fireGamePadActivationEvent(gamePadEvent);
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        node.Value.component.fireGamePadActivationEvent(gamePadEvent);
      }
    }


    /// <summary>
    /// The visitor gets the data records, so it also sees locationData and relativeCoordinates.
    /// Nested containers are not entered.
    /// </summary>
    public void visit(BCComponentVisitor visitor) {
      for (LinkedListNode<BCComponentData> node = this.componentsList.First(); node != null; node = node.Next) {
        visitor.visit(node.Value);
      }
    }

    #endregion
  }

}
