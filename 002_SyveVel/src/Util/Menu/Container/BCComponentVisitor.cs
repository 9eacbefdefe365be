/*
 * Visitor contract that receives BCComponentData through a single visit method.
 */
namespace SyveVel.Util.Menu.Container
{
    public interface BCComponentVisitor
    {
        void visit(BCComponentData componentData);
    }
}
