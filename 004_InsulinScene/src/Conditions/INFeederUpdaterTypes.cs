namespace Insulin.Scene.Conditions
{
    //Names of the standard types of feeder updaters that are globally known.
    public class INFeederUpdaterTypes
    {
        /// <summary>
        /// Values act as dictionary keys for updater and feeder lists, so they must match exactly.
        /// </summary>
        public const string UPDATEABLE = "updateable";
        public const string INSTANCED = "instanced";
    }
}
