/*
 * Maps an integer original height, an offset and a scale to a float height.
 */
namespace SyveVel.Util.Procedural
{
    public interface BCHeightModifier
    {
        float getHeight(int originalHeight, int offset, float scale);
    }
}
