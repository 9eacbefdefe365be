namespace SyveVel.Configuration
{
    /// <summary>
    /// Holds configuration settings.
    /// </summary>
    public class BCConfig
    {
        /// <summary>
        /// Configuração de importação para os modelos 3D
        /// </summary>
        public BCImport import;
    }
}
