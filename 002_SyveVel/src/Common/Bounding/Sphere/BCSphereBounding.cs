/*
 * Bounding volume built on an XNA BoundingSphere whose center follows the position in the parent
 * node's transform while its radius stays as set. Each query re-centers the sphere through
 * getTransformedBounding before it tests points, planes, rays or other volumes. Pair tests against
 * cube, ellipse and sphere volumes are answered here, and any other type reports known = false.
 * The sphere–box overlap uses its own closest-point test. For display, a sphere mesh is built on
 * first preparation and drawn at the parent's transform.
 */
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Vertex;
using SyveVel.Environment.Mesh;
using SyveVel.Util.Procedural;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Bounding.Sphere {
  /// <summary>
  /// Esfera de envoltura que utiliza el BoundingSphere de XNA.
  /// </summary>
  public class BCSphereBounding : BCDrawableBounding {
    /// <summary>
    /// Holds the radius in its own units; the center is overwritten from the parent transform on
    /// every getTransformedBounding call.
    /// </summary>
    BoundingSphere worker;
    BCMesh sphere;

    /// <summary>
    /// The sphere starts at the origin and only takes a real center when a query calls
    /// getTransformedBounding.
    /// </summary>
    public BCSphereBounding(BCNode parent, float radius) : base(2, parent) {
      worker = new BoundingSphere(Vector3.Zero, radius);
    }

    public void setRadius(float radius) {
      this.worker.Radius = radius;
    }

    /// <summary>
    /// Only the position taken from the parent's transform is applied, so any scale in that
    /// transform leaves the radius unchanged. Because BoundingSphere is a struct, callers receive a
    /// copy of the sphere.
    /// </summary>
    public BoundingSphere getTransformedBounding() {
      worker.Center = BCMathUtil.extractPosition(this.parentNode.getTransform());
      return worker;
    }

    public override void prepareForDrawing(GraphicsDevice device, Color color) {
      if (sphere == null) {        
        // The mesh is built once, using the radius and color from the first call, so later
        // setRadius calls or other colors do not change what is drawn.
        sphere = ProceduralModelers.SPHERE_MODELER.createSlicedSphere(8, 3, worker.Radius, new BCVertexPosNormalContainer());
        BCMeshGraphicUtil.init(sphere, device);
        BCMeshGraphicUtil.setColorEffect(sphere, color, device);
      }
    }

    /// <summary>
    /// prepareForDrawing must have run first, since sphere is only assigned there.
    /// </summary>
    public override void Draw(GameTime time) {
      sphere.transform = this.parentNode.getTransform();
      sphere.Draw(time);
    }

    #region INSIDE CODE
    /// <summary>
    /// Finds the point of the box closest to the sphere center and compares its squared distance
    /// with radius². The box center goes into size, the half extents go into sizex/y/z, and min
    /// becomes the sphere center relative to the box center; clamping that gives the closest point,
    /// also relative. For example, box (0,0,0)–(2,2,2) and sphere at (3,1,1) with r=1.5: relative
    /// (2,0,0), clamped (1,0,0), difference length² 1 &lt; 2.25, so true. Because the test is
    /// strict, a sphere that only touches the box counts as not intersecting.
    /// </summary>
    public bool Intersects(BoundingBox box) {
      Vector3 min = box.Min;
      Vector3 max = box.Max;
      Vector3 size = (min + max) / 2;
      float sizex, sizey, sizez;
      sizex = (max.X - min.X) / 2;
      sizey = (max.Y - min.Y) / 2;
      sizez = (max.Z - min.Z) / 2;
      min = BCMathUtil.extractPosition(this.getParentNode().getTransform());
      min = min - size;
      max.X = BCMathUtil.clamp(min.X, -sizex, sizex);
      max.Y = BCMathUtil.clamp(min.Y, -sizey, sizey);
      max.Z = BCMathUtil.clamp(min.Z, -sizez, sizez);
      size = max - min;
      if (size.LengthSquared() < worker.Radius * worker.Radius)
        return true;
      else
        return false;
    }
    #endregion

    /// <summary>
    /// The clone copies only the radius and is attached to the given parent, so it follows that
    /// node's position.
    /// </summary>
    public override BCBoundingVolume clone(BCNode parent) {
      return new BCSphereBounding(parent, worker.Radius);
    }

    #region IMPLEMENTATION CODE
    /// <summary>
    /// Measures to the center, not to the surface, so a point inside the sphere still gets a
    /// positive distance.
    /// </summary>
    public override float getDistance(Vector3 point) {
      return Vector3.Distance(BCMathUtil.extractPosition(this.parentNode.getTransform()), point);
    }

    public override ContainmentType Contains(Vector3 point) {
      return this.getTransformedBounding().Contains(point);
    }

    /// <summary>
    /// The back side of the plane is mapped to INSIDE and the front side to OUTSIDE; a sphere
    /// crossing the plane gives INTERSECT.
    /// </summary>
    public override int Intersects(Plane plane) {
      PlaneIntersectionType result = this.getTransformedBounding().Intersects(plane);
      if (result == PlaneIntersectionType.Back)
        return BCBoundingVolume.INSIDE;
      else if (result == PlaneIntersectionType.Front)
        return BCBoundingVolume.OUTSIDE;
      else
        return BCBoundingVolume.INTERSECT;
    }

    public override float? Intersects(Ray ray) {
      return this.getTransformedBounding().Intersects(ray);
    }     

    protected override void ContainsImpl(BCBoundingVolume volume, out ContainmentType result, out bool known) {
      // Any type other than a cube, an ellipse or a sphere is reported as not known, so the
      // other volume answers.
      if (volume.type == BoundingInt.CUBE) {
        result = this.getTransformedBounding().Contains(((BCCubeBounding)volume).getTransformedBounding());
        known = true;
      } else if (volume.type == BoundingInt.ELLIPSE) {
        result = this.getTransformedBounding().Contains(( (SyveVel.Common.Bounding.Ellipse.BCEllipseBounding) volume ).getTransformedBounding());
        known = true;
      } else if (volume.type == BoundingInt.SPHERE) {
        result = this.getTransformedBounding().Contains(((BCSphereBounding)volume).getTransformedBounding());
        known = true;        
      } else {
        result = ContainmentType.Disjoint;
        known = false;
      }
    }

    /// <summary>
    /// A cube goes through the closest-point test above, while ellipse and sphere volumes use the
    /// other volume's XNA bounding test against this sphere.
    /// </summary>
    protected override void IntersectsImpl(BCBoundingVolume volume, out bool result, out bool known) {
      if (volume.type == BoundingInt.CUBE) {
        result = this.Intersects( ((BCCubeBounding)volume).getTransformedBounding() );
        known = true;
      } else if (volume.type == BoundingInt.ELLIPSE) {
        result = ( (SyveVel.Common.Bounding.Ellipse.BCEllipseBounding) volume ).getTransformedBounding().Intersects(this.getTransformedBounding());
        known = true;
      } else if (volume.type == BoundingInt.SPHERE) {
        result = ((BCSphereBounding)volume).getTransformedBounding().Intersects(this.getTransformedBounding());
        known = true;
      } else {
        // As in ContainsImpl, an unknown type reports known = false, leaving the decision to the
        // caller.
        result = false;
        known = false;
      }
    }
    #endregion
  }
}
