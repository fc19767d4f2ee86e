// The grey page effect (GrayscaleEffect): compile with fxc /T ps_2_0 /E main /Fo Grayscale.ps
sampler2D input : register(s0);

float4 main(float2 uv : TEXCOORD) : COLOR
{
    float4 color = tex2D(input, uv);
    float grey = dot(color.rgb, float3(0.299, 0.587, 0.114));
    return float4(grey, grey, grey, color.a);
}
