BC_alias=Test.Lights
BC_include=Lights.fxh
BC_Extras=Removable
BC_ps_Function=light
BC_ps_InParams=nor_w
BC_ps_InoutParams=color_out
BC_End_Metadata
uniform extern float4 lightAmbient, lightDiffuse, lightSpot, lightSpecular;
void light(float4 nor_w, inout float4 color_out)
{
    float4 lit = lightAmbient /*[diff_use_start_il]*/ + lightDiffuse /*[diff_use_end_il]*/;
//spec_use_start
    lit += lightSpecular;
//spec_use_end
//spot_use_start
    lit *= lightSpot;
//spot_use_end
    color_out *= lit;
}
