// SceneEffectHeat: a fast horizontal sine shimmer, EffectStrength wide.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D RenderTarget;
uniform float GlobalTime;
uniform float EffectAmplitude;
uniform float EffectSpeed;
uniform float EffectStrength;
uniform float BlurGaussianArray[15];
uniform float BlurOffsetXArray[15];
uniform float BlurOffsetYArray[15];

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    vec2 uv = vTexCoord;
    uv.x += sin(uv.y * 80.0 + GlobalTime * 0.01) * 0.003 * EffectStrength;
    gl_FragColor = texture2D(RenderTarget, uv);
}
