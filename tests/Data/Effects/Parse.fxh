BC_alias=Test.Parsed
BC_include=Parse.fxh
BC_vs_Function=displace
BC_vs_InoutParams=pos_o
BC_vs_InParams=nor_o,tex_o
BC_vs_OutParams=pos_w,nor_w
BC_ps_Function=shade
BC_ps_InParams=nor_w
BC_ps_OutParams=color_out
BC_End_Metadata
void displace(inout float4 pos_o, float4 nor_o, float2 tex_o, out float4 pos_w, out float4 nor_w)
{
    pos_o += nor_o * tex_o.x;
    pos_w = mul(pos_o, world);
    nor_w = mul(nor_o, world);
}
void shade(float4 nor_w, out float4 color_out)
{
    color_out = saturate(nor_w.y);
}
