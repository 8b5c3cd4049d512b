// LoadEffect2: the loading logo, texture times vertex colour.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ModelTexture;

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    gl_FragColor = texture2D(ModelTexture, vTexCoord) * vColor;
}
