BC_alias=Test.Color
BC_include=Color.fxh
BC_vs_Function=project
BC_vs_InParams=pos_o
BC_vs_OutParams=pos_wvp
BC_ps_Function=setColor
BC_ps_InoutParams=color_out
BC_End_Metadata
uniform extern float4 baseColor;
void project(float4 pos_o, out float4 pos_wvp)
{
    pos_wvp = mul(pos_o, worldViewProjection);
}
void setColor(inout float4 color_out)
{
    color_out = baseColor;
}
