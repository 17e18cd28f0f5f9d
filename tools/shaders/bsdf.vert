uniform vec4 posFixup;
out vec4 v_color;
out vec2 v_uv0;
out vec2 v_uv1;
out vec3 v_normal;
out vec4 v_tangent;
out vec3 v_to_light;
out vec3 v_to_eye;

// Inverse of a 3x3 matrix (GLSL 1.30 has no inverse()).
mat3 inverse3(mat3 m)
{
    vec3 r0 = cross(m[1], m[2]), r1 = cross(m[2], m[0]), r2 = cross(m[0], m[1]);
    return transpose(mat3(r0, r1, r2)) / dot(m[0], r0);
}

void main()
{
    mat4 world_inverse = transpose(world_inverse_transpose);
    gl_Position = position * world_view_projection_matrix;

    // Clip xyz = world * view_projection (w dropped), as the light position is sent; undoing that
    // gives world space for both the vertex and the light.
    mat4 view_projection = world_inverse * world_view_projection_matrix;
    vec3 offset = vec3(view_projection[0][3], view_projection[1][3], view_projection[2][3]);
    mat3 unproject = inverse3(mat3(view_projection));
    vec3 world_position = (gl_Position.xyz - offset) * unproject;
    v_to_light = (pbr_light_position - offset) * unproject - world_position;
    v_to_eye = eye_position - world_position;

    v_normal = (vec4(normal.xyz, 0.0) * world_inverse_transpose).xyz;
    v_tangent = vec4(tangent.xyz * inverse3(mat3(world_inverse)), tangent.w);
    v_color = color;
    v_uv0 = texcoord0.xy;
    v_uv1 = texcoord1.xy;

    // MonoGame's fix-ups: render-target flip and pixel offset, then depth 0..w to -w..w.
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
