BC_alias=Test.Multi
BC_include=Multi.fxh
BC_Extras=InstMultiTex
BC_ps_Function=sampleInstance
BC_ps_InParams=tex_o,instance_px
BC_ps_InoutParams=color_out
BC_End_Metadata
//BC_multi_tex_begin_def
//BC_multi_tex_end_def
void sampleInstance(float2 tex, float2 instance, inout float4 color)
{
//BC_multi_sample_begin_def
//BC_multi_sample_end_def
}
