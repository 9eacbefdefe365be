/*
 * Picks a registrator from the "<prefix>-registrator" key: "empty", "batched" (which also reads
 * "<prefix>-batch-name") or "instanced"; any other value throws.
 */
using SyveVel.Script;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Conditions.ModelRegistrator.Empty;
using Insulin.Scene.Conditions.ModelRegistrator.Batched;
using Insulin.Scene.Conditions.ModelRegistrator.Instanced;

namespace Insulin.Scene.Conditions.ModelRegistrator
{
    public class INRegistratorFactory<D>
    {
        public static INModelRegistrator<D> createRegistrator(string prefix, BCPropertyScript script, INModelPart<D> modelPart)
        {
            string type = script.getString(prefix + "-registrator");
            if (type.Equals("empty")) return new INEmptyRegistrator<D>();
            if (type.Equals("batched")) {
                string batchName = script.getString(prefix + "-batch-name");
                return new INBatchedModelRegistrator<D>(batchName, modelPart);
            }
            if (type.Equals("instanced")) return new INInstancedModelRegistrator<D>(modelPart);
            // Equals is case-sensitive, so a value such as "Batched" also reaches this throw.
            throw new System.Exception("Insulin.Scene.Conditions.ModelRegistrator.INModelRegistrator > " + type + " isn't a known type of registrator");
        }
    }
}
