// Vertex stage of every effect: the BaseEffect parameters, XNA order p * World * View * Projection.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform mat4 World;
uniform mat4 View;
uniform mat4 Projection;
uniform vec2 CameraPosition;
uniform float ViewportWidth;
uniform float ViewportHeight;
uniform float Zoom;
uniform vec4 posFixup;

attribute vec4 Position;
attribute vec4 Color;
attribute vec4 TextureCoordinate;

varying vec4 vColor;
varying vec2 vTexCoord;
varying float vFlip;

void main()
{
    gl_Position = Position * World * View * Projection;
    vColor = Color;
    vTexCoord = TextureCoordinate.xy;
    vFlip = posFixup.y;
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
