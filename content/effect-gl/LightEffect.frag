// LightEffect: lights and ambient into the light target, texture times colour, dimming and saturation.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ModelTexture;
uniform vec4 LightDimming;
uniform vec4 LightSaturation;

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    gl_FragColor = texture2D(ModelTexture, vTexCoord) * vColor * LightDimming * LightSaturation;
}
