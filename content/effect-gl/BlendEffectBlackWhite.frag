// BlendEffectBlackWhite: scene times light, luminance (ColorEffectFactor 0 = grey, 1 = colour), gamma.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D RenderTargetScene;
uniform sampler2D RenderTargetLight;
uniform float GlobalTime;
uniform float LightCoeff;
uniform float Gamma;
uniform float ColorEffectFactor;

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    vec3 scene = texture2D(RenderTargetScene, vTexCoord).rgb;
    vec3 light = texture2D(RenderTargetLight, vTexCoord).rgb;
    vec3 c = scene * min(light * LightCoeff, 1.0);
    float l = dot(c, vec3(0.299, 0.587, 0.114));
    c = mix(vec3(l), c, ColorEffectFactor);
    float g = Gamma > 0.0 ? Gamma : 1.0;
    gl_FragColor = vec4(pow(c, vec3(1.0 / g)), 1.0);
}
