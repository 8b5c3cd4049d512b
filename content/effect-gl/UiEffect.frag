// UiEffect: texture times colour inside the scissor rectangle (window pixels, y down from the top, as UiComponent
// computes it; a render target is drawn flipped), Alpha, Gamma,
// and alternate dark lines when Effect is 1 (CRT).
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ModelTexture;
uniform float GlobalTime;
uniform float Alpha;
uniform float Gamma;
uniform float Effect;
uniform vec4 ViewportScissoring;
uniform float ViewportHeight;

varying vec4 vColor;
varying vec2 vTexCoord;
varying float vFlip;

void main()
{
    float yDown = vFlip > 0.0 ? ViewportHeight - gl_FragCoord.y : gl_FragCoord.y;
    vec2 p = vec2(gl_FragCoord.x, yDown) - ViewportScissoring.xy;
    if (p.x < 0.0 || p.y < 0.0 || p.x >= ViewportScissoring.z || p.y >= ViewportScissoring.w)
    {
        discard;
    }
    vec4 c = texture2D(ModelTexture, vTexCoord) * vColor;
    if (Effect > 0.5 && mod(floor(gl_FragCoord.y), 2.0) < 1.0)
    {
        c.rgb *= 0.7;
    }
    float g = Gamma > 0.0 ? Gamma : 1.0;
    gl_FragColor = vec4(pow(c.rgb, vec3(1.0 / g)), c.a * Alpha);
}
