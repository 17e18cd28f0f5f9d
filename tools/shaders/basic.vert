uniform vec4 posFixup;
out vec4 v_color;
out vec2 v_uv;

void main()
{
    gl_Position = position * world_view_projection_matrix;
    v_color = color;
    v_uv = texcoord.xy;
    // MonoGame's fix-ups: render-target flip and pixel offset, then depth 0..w to -w..w.
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
