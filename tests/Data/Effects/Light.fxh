BC_alias=Test.Light
BC_include=Light.fxh
BC_Extras=Rep
BC_ps_Function=ambient
BC_ps_InoutParams=color_out
BC_End_Metadata
//BC_rep_def_start
//ambientColor
//BC_rep_def_end
uniform extern float4 ambientColor;
void ambient(inout float4 color_out)
{
    color_out *= ambientColor;
}
