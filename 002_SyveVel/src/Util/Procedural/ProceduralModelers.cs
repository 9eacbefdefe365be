
/*
 * Holds one shared, eagerly created instance of each of six procedural modeler types in public
 * static fields, which callers reach through the class name without constructing modelers
 * themselves.
 */
namespace SyveVel.Util.Procedural
{
    public class ProceduralModelers
    {

        public static ProceduralCubeModeler CUBE_MODELER = new ProceduralCubeModeler();

        public static ProceduralSphereModeler SPHERE_MODELER = new ProceduralSphereModeler();

        public static ProceduralCylinderModeler CYLINDER_MODELER = new ProceduralCylinderModeler();

        public static ProceduralPlaneModeler PLANE_MODELER = new ProceduralPlaneModeler();

        public static ProceduralBillboardModeler BILLBOARD_MODELER = new ProceduralBillboardModeler();

        public static ProceduralHeightMapModeler HEIGHT_MAP_MODELER = new ProceduralHeightMapModeler();

    }
}
