// LoadEffect: the untextured loading bar, vertex colour only.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

varying vec4 vColor;
varying vec2 vTexCoord;

void main()
{
    gl_FragColor = vColor;
}
