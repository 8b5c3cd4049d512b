// SceneEffectWater: a sine offset in both directions, EffectStrength wide.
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
    float t = GlobalTime * 0.002;
    uv += vec2(sin(uv.y * 30.0 + t), cos(uv.x * 30.0 + t)) * 0.003 * EffectStrength;
    gl_FragColor = texture2D(RenderTarget, uv);
}
