// SceneEffectDrunk: a slow sine sway whose width swings between EffectAmplitude (the minimum) and
// EffectStrength at EffectSpeed radians per millisecond.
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
    float t = GlobalTime * EffectSpeed;
    float s = mix(EffectAmplitude, EffectStrength, 0.5 + 0.5 * sin(t)) * 0.005;
    uv += vec2(sin(uv.y * 6.0 + t), cos(uv.x * 6.0 + t)) * s;
    gl_FragColor = texture2D(RenderTarget, uv);
}
