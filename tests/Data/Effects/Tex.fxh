BC_alias=Test.Tex
BC_include=Tex.fxh
BC_Extras=Tex
BC_ps_Function=sampleDiffuse
BC_ps_InParams=tex_o
BC_ps_InoutParams=color_out
BC_End_Metadata
//BC_tex_begin_def
uniform extern texture diffuse; //name=diffuse
//BC_tex_end_def
//BC_samp_begin_def
sampler diffuseSampler = sampler_state { Texture=<diffuse>; };
//BC_samp_end_def
void sampleDiffuse(float2 tex_o, inout float4 color_out)
{
    color_out *= tex2D(diffuseSampler, tex_o);
}
