using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Configuration.EffectRegistry;
using SyveVel.Dynamic;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Effects.Composer.Engine;
using SyveVel.Effects.Composer.Engine.Adapters;
using SyveVel.Environment;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.GlobalInfo.Content;
using Tests;
using Xunit;

namespace SyveVelTests
{
    public class EffectsTests
    {
        static readonly string output = Path.GetDirectoryName(typeof(EffectsTests).Assembly.Location) + "/";

        /// <summary>
        /// Starts as Game1.LoadContent does: the program's Config through the initialization manager. Its
        /// folders resolve against the current directory, kept at the test output.
        /// </summary>
        static void startProgram()
        {
            Directory.SetCurrentDirectory(output);
            ProgramFolder.use("Starter");
            BCInitializationManager.initialize(new ContentManager(new GameServiceContainer()));
            AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", output);
        }

        /// <summary>
        /// Starts the program, then composes from the test's own registry and headers (Data/Effects). The
        /// generated folders are the shipped ones or ones under the test output; both lie in the test output.
        /// </summary>
        static void startWithTestHeaders(bool shippedFolders)
        {
            startProgram();
            BCPropertyScript shipped = BCGlobalInfo.instance.effectCompositionConfig;
            BCEffectFeeder.effectRegistry = new ContentManager(new GameServiceContainer()).Load<BCEffectRegistry>("Data/Effects/registry");
            BCPropertyScript config = new BCPropertyScript();
            config.setValue("common-headers-folder", output + "Data/Effects/");
            config.setValue("generated-effects-folder", shippedFolders ? shipped.getString("generated-effects-folder") : output + "Effects/Generated/");
            config.setValue("generated-headers-folder", shippedFolders ? shipped.getString("generated-headers-folder") : output + "Effects/Generated/Include/");
            if (Directory.Exists(config.getString("generated-effects-folder")))
            {
                Directory.Delete(config.getString("generated-effects-folder"), true);  // no header of an earlier run
            }
            Directory.CreateDirectory(config.getString("generated-headers-folder"));
            BCGlobalInfo.instance.effectCompositionConfig = config;
        }

        static string generated(string file)
        {
            return File.ReadAllText(BCGlobalInfo.instance.effectCompositionConfig.getString("generated-effects-folder") + file);
        }

        /// <summary>Composes the effect source as the composer's callers do: each function reads its header, then the engine writes name.fx.</summary>
        static string compose(string name, params BCFunction[] functions)
        {
            foreach (BCFunction function in functions)
            {
                function.init();
            }
            BCEffectEngine.createFile(functions, new FXComposerParamAdapter(), name);
            return generated(name + ".fx");
        }

        [Fact]
        public void RegistryFromTheProgramsConfigHandsOutEachFeedersFunctions()
        {
            startProgram();

            BCFunction sprite = new BCTextureFeeder().getFunction("Shader.Texture.Sprite");
            BCFunction normal = new BCInstancedTransformFeeder().getFunction("Actuator.InstancedTransformNormal");
            Assert.Equal("Shader.Texture.Sprite", sprite.alias);
            Assert.EndsWith("/Shader.Texture.Sprite.fxh", sprite.bcEffectHeader);
            Assert.Equal("Actuator.InstancedTransformNormal", normal.alias);
            Assert.EndsWith("/Actuator.InstancedTransformNormal.fxh", normal.bcEffectHeader);
        }

        [Fact]
        public void ParameterSignaturesGiveNameTypeSemanticAndMatrices()
        {
            BCParam detail = BCParam.getParam("tex_a$(detail|float3|2)");
            BCParam world = BCParam.getParam("pos_w");
            BCParam projected = BCParam.getParam("pos_wvp");
            Assert.Equal(new[] { "tex_a_detail", "float3", "TEXCOORD_2" }, new[] { detail.name, detail.type, detail.use });
            Assert.Equal(new[] { "pos_w", "float4" }, new[] { world.name, world.type });
            Assert.Equal(new[] { BCGlobalInfo.WORLD_INDEX }, world.resolver.usedMatrixes);
            Assert.Equal(new[] { "pos_wvp", "float4", "POSITION0" }, new[] { projected.name, projected.type, projected.use });
            Assert.Equal(new[] { BCGlobalInfo.WORLD_VIEW_PROJECTION_INDEX }, projected.resolver.usedMatrixes);
            Assert.Equal("COLOR0", BCParam.getParam("color_out").use);
        }

        [Fact]
        public void HeaderParsingReadsAliasIncludeAndEachFunctionsParameters()
        {
            startWithTestHeaders(false);
            BCFunction function = new BCColorSet().getFunction("Test.Parse");
            function.init();

            Assert.Equal("Test.Parsed", function.alias);
            Assert.Equal("#include <Parse.fxh>", function.include);
            Assert.Equal("displace", function.vsComponent.name);
            Assert.Equal(new[] { "pos_o" }, function.vsComponent.inoutParams.Select(p => p.name));
            Assert.Equal(new[] { "nor_o", "tex_o" }, function.vsComponent.inParams.Select(p => p.name));
            Assert.Equal(new[] { "pos_w", "nor_w" }, function.vsComponent.outParams.Select(p => p.name));
            Assert.Equal("shade", function.psComponent.name);
            Assert.Equal(new[] { "nor_w" }, function.psComponent.inParams.Select(p => p.name));
            Assert.Equal(new[] { "color_out" }, function.psComponent.outParams.Select(p => p.name));
            Assert.Empty(function.psComponent.inoutParams);
        }

        [Fact]
        public void DescriptorOfTheStoreRoundTripsThroughItsFunctions()
        {
            startProgram();
            const string descriptor = "Actuator.Skinned.SkinnedMeshTexturedInstanced$40&Actuator.InstancedTransform$20&Shader.ColorSet$&Shader.Light.Ambient$&Shader.Light.Classic.PixelDirectionLight$&Shader.Texture.Texture$tex[LLL0WW0xffffffff]";

            BCFunction[] functions = BCFunction.getFunctionsFromDescriptor(descriptor);
            Effect effect;
            BCEffectEngine.createEffect(null, functions, new FXComposerParamAdapter(), out effect);

            Assert.IsType<BCInstancedTransformFeeder>(functions[1].asociatedFeeder);
            Assert.IsType<BCTextureFeeder>(functions[5].asociatedFeeder);
            Assert.Equal(descriptor, string.Join("&", functions.Select(f => f.generateDescription())));
            Assert.NotNull(effect);
        }

        // issue 12, item 1
        [Fact]
        public void GeneratedHeadersAreIncludedFromWhereTheProgramsConfigWritesThem()
        {
            startWithTestHeaders(true);

            string source = compose("buffer", new BCInstancedTransformFeeder(32).getFunction("Test.Buffer"));

            Assert.Contains("#include <./Include/Buffer32.fxh>", source);
            Assert.Contains("uniform extern float4x4 transforms[32];", generated("Include/Buffer32.fxh"));
        }

        // issue 12, item 2
        [Fact]
        public void RepeatedHeaderWithoutAPrefixerIsReadWhereItIs()
        {
            startWithTestHeaders(false);
            string source = compose("ambient", new BCAmbientLight().getFunction("Test.Light"));

            Assert.Contains("#include <Light.fxh>", source);
            Assert.Contains("\tambient(output.color_out);", source);
        }

        // issue 12, item 3
        [Fact]
        public void AnisotropicSamplersWriteTheirLevel()
        {
            startWithTestHeaders(false);
            BCTextureFeeder texture = new BCTextureFeeder();
            texture.addSampler("diffuse", new BCSampler("AAL8WW0xffffffff"));
            BCInstancedMultiTextureFeeder multi = new BCInstancedMultiTextureFeeder(new BCSampler("ALP4CC0xffffffff"));

            string source = compose("anisotropic", texture.getFunction("Test.Tex"), multi.getFunction("Test.Multi"));

            Assert.Contains("#include <./Include/TexdiffuseAAL8WW.fxh>", source);
            Assert.Contains("    MaxAnisotropy=8;", generated("Include/TexdiffuseAAL8WW.fxh"));
            Assert.Contains("#include <./Include/MultiALP4CC.fxh>", source);
            Assert.Contains("    MaxAnisotropy=4;", generated("Include/MultiALP4CC.fxh"));
        }

        // issue 12, item 4
        [Fact]
        public void RemovableBlocksAndInlineMarkersGoWhenTheirPartsAreOff()
        {
            startWithTestHeaders(false);
            BCMultiLightParameterSetter lights = new BCMultiLightParameterSetter(new[] { "0" }, false, false);

            string source = compose("lights", lights.getFunction("Test.Lights"));
            string header = generated("Include/Lightsdiffspot.fxh");

            Assert.Contains("#include <./Include/Lightsdiffspot.fxh>", source);
            Assert.Contains("    float4 lit = lightAmbient /**/;", header);
            Assert.Contains("    lit += lightSpecular;", header);
            Assert.DoesNotContain("lit *= lightSpot;", header);
        }

        // issue 12, item 5; composing effect source
        [Fact]
        public void ComposedSourceOutputsThePixelFunctionsInoutParameters()
        {
            startWithTestHeaders(false);
            string[] source = compose("color", new BCColorSet().getFunction("Test.Color")).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

            Assert.Equal("uniform extern float4x4 worldViewProjection: WorldViewProjection < string UIWidget=\"None\"; >;", source[0]);
            Assert.Equal("#include <Color.fxh>", source[1]);
            int ps = Array.IndexOf(source, "struct PS_OUTPUT {");
            Assert.Equal(new[] { "\tfloat4 color_out : COLOR0;", "};" }, source.Skip(ps + 1).Take(2));
            Assert.Contains("\tproject(input.pos_o, output.pos_wvp);", source);
            Assert.Contains("\tsetColor(output.color_out);", source);
            Assert.Equal("technique Default { pass P0 { VertexShader = compile vs_3_0 vs(); PixelShader = compile ps_3_0 ps(); } }", source.Last(l => l.Length > 0));
        }
    }
}
