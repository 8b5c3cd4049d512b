// SceneEffectChromatic: red and blue shifted apart by EffectAmplitude, flickering with EffectStrength.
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
    float d = EffectAmplitude * (0.75 + 0.25 * sin(GlobalTime * 0.01 * EffectStrength));
    vec4 c = texture2D(RenderTarget, vTexCoord);
    c.r = texture2D(RenderTarget, vTexCoord + vec2(d, 0.0)).r;
    c.b = texture2D(RenderTarget, vTexCoord - vec2(d, 0.0)).b;
    gl_FragColor = c;
}
