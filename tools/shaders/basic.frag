in vec4 v_color;
in vec2 v_uv;

void main()
{
    vec4 color = vec4(1.0);
    if (use_base_texture)
        color *= texture(base_texture, v_uv);
    if (use_base_color)
        color *= base_color;
    if (use_vertex_color)
        color *= v_color;
    color.a *= alpha;
    gl_FragColor = color;
}
