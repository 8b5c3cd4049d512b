// SceneEffectBlur: the 15 pixel-spaced taps of the Gaussian weights along x and y (EffectStrength is the sigma).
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
    vec4 sum = vec4(0.0);
    float weight = 0.0;
    for (int i = 0; i < 15; i++)
    {
        vec2 dx = vec2(BlurOffsetXArray[i], 0.0);
        vec2 dy = vec2(0.0, BlurOffsetYArray[i]);
        sum += BlurGaussianArray[i] * (texture2D(RenderTarget, vTexCoord + dx) + texture2D(RenderTarget, vTexCoord + dy));
        weight += 2.0 * BlurGaussianArray[i];
    }
    gl_FragColor = EffectStrength > 0.0 && weight > 0.0 ? sum / weight : texture2D(RenderTarget, vTexCoord);
}
