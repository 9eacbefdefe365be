/*
 * Builds one composable shader function from a header file's metadata and from a compact text
 * descriptor. A BCFunction is made either from an alias, a header name and a feeder, or from a
 * descriptor entry that finds its header and feeder class through BCEffectFeeder.effectRegistry.
 * In both cases init has to run before vsComponent, psComponent or include are read, since only
 * init creates and fills them. init reads the header twice: the first pass picks header-adapting
 * strategies, which may replace the header with a generated one, and the second pass reads the
 * alias, the include and the vertex and pixel function signatures. generateDescription writes the
 * descriptor form alias$adapt-parameters, and getFunctionsFromDescriptor reads a list of these
 * joined by '&'.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SyveVel.Effects.Composer.Engine.FunctionStrategies;
using SyveVel.Util.GlobalInfo;
using System;

namespace SyveVel.Effects.Composer
{
    public class BCFunction
    {
        public BCFunctionComponent vsComponent;
        public BCFunctionComponent psComponent;
        public string include;
        public string alias;
        public string bcEffectHeader;
        public BCEffectFeeder asociatedFeeder;

        public BCFunction(string alias, string bcEffectHeader, BCEffectFeeder asociatedFeeder)
        {
            this.alias = alias;
            // The configured folder and the header name are joined by plain concatenation, so the
            // folder value has to end with a path separator for the result to name a file inside
            // it.
            this.bcEffectHeader = BCGlobalInfo.instance.effectCompositionConfig.getString("common-headers-folder") + bcEffectHeader;
            this.asociatedFeeder = asociatedFeeder;
        }

        public void init()
        {
            StreamReader fileRd = new StreamReader(this.bcEffectHeader);
            List<BCFunctionStrategy> headerAdapters = new List<BCFunctionStrategy>();
            string line = fileRd.ReadLine();

            // First pass: only BC_Extras lines matter, and reading stops at the first line
            // starting with BC_End_Metadata, so nothing after that marker is parsed. The value
            // taken is the text between the first and any second '='; a BC_Extras line with no '='
            // throws.
            while (line != null && !line.StartsWith("BC_End_Metadata"))
            {
                if (line.StartsWith("BC_Extras"))
                {
                    headerAdapters.Add(BCFunctionStrategyFactory.getStrategy(line.Split('=')[1].Trim()));
                }

                line = fileRd.ReadLine();
            }
            fileRd.Close();

            // include is reset here, so a header without a BC_include line leaves it null, even
            // when init runs a second time.
            include = null;
            //adapting effect headers    
            foreach (BCFunctionStrategy adapter in headerAdapters)
            {
                if (adapter != null)
                {
                    // Each strategy adapts the result of the previous one. A null strategy from
                    // the factory is skipped. A returned path that is already rooted is kept.
                    this.bcEffectHeader = Path.Combine(BCGlobalInfo.instance.effectCompositionConfig.getString("generated-effects-folder"), adapter.adaptHeader(this.bcEffectHeader, asociatedFeeder));
                }
            }

            // The second pass reads the file produced by the last adapter, or the original header
            // when no strategy applied.
            fileRd = new StreamReader(this.bcEffectHeader);

            // Fresh components are made on every call, so parameters from an earlier init do not
            // pile up. Within one header, repeated parameter lines of the same kind do append.
            this.vsComponent = new BCFunctionComponent();
            this.psComponent = new BCFunctionComponent();

            line = fileRd.ReadLine();
            while (line != null && !line.StartsWith("BC_End_Metadata"))
            {
                if (line.StartsWith("BC_alias"))
                {
                    // A BC_alias line replaces the alias given to the constructor, and that value
                    // then also becomes the first part of generateDescription.
                    this.alias = line.Split('=')[1].Trim();
                }
                else if (line.StartsWith("BC_include"))
                {
                    // Example: the line BC_include = light.fxh gives #include <light.fxh>.
                    this.include = "#include <" + line.Split('=')[1].Trim() + ">";
                }
                else if (line.StartsWith("BC_vs_Function"))
                {
                    vsComponent.name = line.Split('=')[1].Trim();
                }
                else if (line.StartsWith("BC_vs_InoutParams"))
                {
                    fillParameters(vsComponent.inoutParams, line.Split('=')[1].Trim());
                }
                else if (line.StartsWith("BC_vs_InParams"))
                {
                    fillParameters(vsComponent.inParams, line.Split('=')[1].Trim());
                }
                else if (line.StartsWith("BC_vs_OutParams"))
                {
                    fillParameters(vsComponent.outParams, line.Split('=')[1].Trim());
                }
                else if (line.StartsWith("BC_ps_Function"))
                {
                    psComponent.name = line.Split('=')[1].Trim();
                }
                else if (line.StartsWith("BC_ps_InoutParams"))
                {
                    fillParameters(psComponent.inoutParams, line.Split('=')[1].Trim());
                }
                else if (line.StartsWith("BC_ps_InParams"))
                {
                    fillParameters(psComponent.inParams, line.Split('=')[1].Trim());
                }
                else if (line.StartsWith("BC_ps_OutParams"))
                {
                    fillParameters(psComponent.outParams, line.Split('=')[1].Trim());
                }
                line = fileRd.ReadLine();
            }
            fileRd.Close();
        }

        /// <summary>
        /// Splits on commas without trimming and hands each piece to BCParam.getParam in order. An
        /// empty list string still yields one empty piece.
        /// </summary>
        private void fillParameters(List<BCParam> toFill, string toParse)
        {
            string[] splited = toParse.Split(',');
            foreach (string s in splited)
            {
                toFill.Add(BCParam.getParam(s));
            }
        }

        /// <summary>
        /// Expects functionID$adaptDescriptor. The registry entry for the ID is read as class name,
        /// header file name and assembly name, in that order. An unknown ID, a descriptor without
        /// '$' or a class that cannot be found all end in an exception that is rewrapped with the
        /// descriptor text. The feeder receives the text after the '$'. init is not called here.
        /// </summary>
        public BCFunction(string description)
        {
            try
            {
                string[] description_pieces = description.Split('$');

                string[] desc;
                BCEffectFeeder.effectRegistry.feederInfoByFunctionID.TryGetValue(description_pieces[0], out desc);

                this.alias = description_pieces[0];
                this.bcEffectHeader = BCGlobalInfo.instance.effectCompositionConfig.getString("common-headers-folder") + desc[1];
                this.asociatedFeeder = getFeederInstance(desc[2], desc[0]);
                asociatedFeeder.processAdaptParametersDescriptor(description_pieces[1]);
            }
            catch (Exception e)
            {
                throw new Exception("Descriptor: '" + description + "' on BCFunctgion threw an exception: ", e);
            }
        }


        /// <summary>
        /// A null or blank assembly name means the assembly holding this code. className must be
        /// the namespace-qualified name, and an unknown name gives null rather than an exception.
        /// The type needs a public parameterless constructor.
        /// </summary>
        private static BCEffectFeeder getFeederInstance(string assemblyName, string className)
        {
            Assembly assembly;

            if (assemblyName == null || assemblyName.Trim().Length == 0)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            else
            {
                assembly = Assembly.Load(assemblyName);
            }

            Type type = assembly.GetType(className);

            if (type != null)
            {
                try
                {
                    return (BCEffectFeeder)Activator.CreateInstance(type);
                }
                catch (MissingMethodException e)
                {
                    throw new MissingMethodException("MissingMethodException on type: " + type + "; make sure it has a parameterless constructor. Inner exception: " + e, e);
                }
            }

            return null;
        }

        public string generateDescription()
        {
            // Writes the same form that the descriptor constructor reads. For example, a
            // BCBasicLight feeder with prefix 2 and alias A gives A$2.
            return alias + "$" + this.asociatedFeeder.generateAdaptParametersDescriptor();
        }


        public static BCFunction[] getFunctionsFromDescriptor(string descriptor)
        {
            BCFunction[] functions;

            // An empty descriptor gives an empty array, and a null one throws here. Example:
            // A$1&B$ splits into two entries and builds two functions, the second with an empty
            // adapt descriptor.
            if (descriptor.Length == 0)
            {
                functions = new BCFunction[0];
            }
            else
            {
                string[] functionDescriptions = descriptor.Split('&');

                functions = new BCFunction[functionDescriptions.Length];

                for (int i = 0; i < functions.Length; i++)
                {
                    functions[i] = new BCFunction(functionDescriptions[i]);
                }
            }

            return functions;
        }
    }
}
