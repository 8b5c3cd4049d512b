// SceneEffectCRT: scan lines and a light vignette.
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
    vec4 c = texture2D(RenderTarget, vTexCoord);
    if (mod(floor(gl_FragCoord.y), 2.0) < 1.0)
    {
        c.rgb *= 0.7;
    }
    vec2 d = vTexCoord * 2.0 - 1.0;
    c.rgb *= 1.0 - 0.2 * dot(d, d);
    gl_FragColor = c;
}
