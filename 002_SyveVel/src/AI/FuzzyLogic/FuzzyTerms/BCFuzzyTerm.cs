/*
 * Base class for every term; each subclass computes its own getDOM value as a float.
 */
namespace SyveVel.AI.FuzzyLogic.FuzzyTerms
{
    public abstract class BCFuzzyTerm
    {
        public abstract float getDOM();
    }
}
