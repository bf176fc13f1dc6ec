// Vertex shader shared by the 3D effects (NVIDIA-Metal, HS_SphereMap, NVIDIA-ReliefMapping,
// HS_DefaultRender). Matrices are XNA (row-vector) matrices, so a point p maps as p * M.
attribute vec4 vs_v0;   // POSITION0
attribute vec4 vs_v1;   // NORMAL0
attribute vec4 vs_v2;   // TEXCOORD0
uniform vec4 posFixup;
varying vec4 vTexCoord0;
varying vec3 vWorldPos;
varying vec3 vNormal;
varying vec3 vViewNormal;
void main()
{
    vec4 p = vec4(vs_v0.xyz, 1.0);
    vec4 n = vec4(vs_v1.xyz, 0.0);
    gl_Position = p * WorldViewProjection;
    vWorldPos = (p * World).xyz;
    vNormal = (n * WorldInverseTranspose).xyz;
    vViewNormal = (n * WorldView).xyz;
    vTexCoord0 = vec4(vs_v2.xy, 0.0, 0.0);
    // MonoGame's fix-up: render-target flip, half pixel, D3D depth range to GL.
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
