namespace SyveVel.Util
{
    /// <summary>
    /// Used to create instances. Mostly used with the pooled linked list
    /// </summary>
    public interface BCInstantiator<T>
    {
        /// <summary>
        /// Each call returns a new instance for the pool.
        /// </summary>
        T createInstance();
    }
}
