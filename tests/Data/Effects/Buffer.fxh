BC_alias=Test.Buffer
BC_include=Buffer.fxh
BC_Extras=BufferSize
BC_vs_Function=transformInstance
BC_vs_InParams=pos_o,instance
BC_vs_OutParams=pos_wvp
BC_End_Metadata
//BC_buffer_begin_def
uniform extern float4x4 transforms[${BUFFER_SIZE}];
//BC_buffer_end_def
void transformInstance(float4 pos_o, float2 instance, out float4 pos_wvp)
{
    pos_wvp = mul(mul(pos_o, transforms[instance.x]), worldViewProjection);
}
