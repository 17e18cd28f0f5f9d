in vec4 v_color;
in vec2 v_uv0;
in vec2 v_uv1;
in vec3 v_normal;
in vec4 v_tangent;
in vec3 v_to_light;
in vec3 v_to_eye;

vec2 uv_of(int set)
{
    return set == 1 ? v_uv1 : v_uv0;
}

// Applies a tangent-space normal map value; without vertex tangents the frame comes from screen
// derivatives of the position and UVs.
vec3 perturb(vec3 n, vec3 mapped, vec2 uv)
{
    vec3 t, b;
    if (include_tangents)
    {
        t = normalize(v_tangent.xyz - n * dot(n, v_tangent.xyz));
        b = cross(n, t) * (v_tangent.w < 0.0 ? -1.0 : 1.0);
    }
    else
    {
        vec3 dp1 = dFdx(-v_to_eye), dp2 = dFdy(-v_to_eye);
        vec2 duv1 = dFdx(uv), duv2 = dFdy(uv);
        vec3 dp2perp = cross(dp2, n), dp1perp = cross(n, dp1);
        t = dp2perp * duv1.x + dp1perp * duv2.x;
        b = -(dp2perp * duv1.y + dp1perp * duv2.y); // glTF: +Y of the map points toward lower v
        float scale = inversesqrt(max(max(dot(t, t), dot(b, b)), 1e-20));
        t *= scale;
        b *= scale;
    }
    return normalize(mat3(t, b, n) * mapped);
}

vec3 sample_normal(sampler2D map, vec2 uv)
{
    return texture(map, uv).rgb * 2.0 - 1.0;
}

// Blinn-Phong lobe with the exponent taken from roughness.
float specular_lobe(vec3 n, vec3 h, float roughness)
{
    float r2 = roughness * roughness;
    float shininess = clamp(2.0 / max(r2 * r2, 1e-4) - 2.0, 1.0, 2048.0);
    return pow(max(dot(n, h), 0.0), shininess) * (shininess + 8.0) / 8.0;
}

vec3 fresnel(vec3 f0, float cosine)
{
    return f0 + (1.0 - f0) * pow(1.0 - clamp(cosine, 0.0, 1.0), 5.0);
}

void main()
{
    vec4 base = vec4(1.0);
    if (use_base_texture)
        base *= texture(base_texture, v_uv0);
    if (use_base_color)
        base *= base_color;
    if (use_vertex_color)
        base *= v_color;
    base.a *= alpha;

    if (pbr_alpha_mode == 1)
    {
        if (base.a < pbr_alpha_cutoff)
            discard;
        base.a = 1.0;
    }
    else if (pbr_alpha_mode == 0)
        base.a = 1.0;

    vec3 v = normalize(v_to_eye);
    vec3 n = include_normals && dot(v_normal, v_normal) > 0.0 ? normalize(v_normal) : v;
    if (pbr_double_sided && dot(n, v) < 0.0)
        n = -n;
    vec3 surface_n = n;
    if (pbr_use_normal_map)
        n = perturb(n, sample_normal(normal_texture, uv_of(normal_uv)) * pbr_normal_scale, uv_of(normal_uv));

    vec4 metal_rough = texture(pbr_texture, uv_of(pbr_uv));
    float metallic = clamp(pbr_metallic_factor * metal_rough.b, 0.0, 1.0);
    float roughness = clamp(pbr_roughness_factor * metal_rough.g, 0.0, 1.0);

    float occlusion = 1.0;
    if (pbr_use_occlusion_map)
        occlusion += pbr_occlusion_strength * (texture(occlusion_texture, uv_of(occlusion_uv)).r - 1.0);
    vec3 emissive = pbr_emissive_factor;
    if (pbr_use_emissive_map)
        emissive *= texture(emissive_texture, uv_of(emissive_uv)).rgb;

    // Dielectric reflectance from the IOR, tinted and weighted by the specular extension.
    float reflectance = 0.04;
    if (pbr_use_ior_ext)
        reflectance = pow((pbr_ior - 1.0) / (pbr_ior + 1.0), 2.0);
    float specular_weight = 1.0;
    vec3 specular_color = vec3(1.0);
    if (pbr_use_specular_ext)
    {
        specular_weight = pbr_specular_factor;
        specular_color = pbr_specular_color_factor;
        if (pbr_use_specular_texture)
            specular_weight *= texture(specular_texture, uv_of(specular_uv)).a;
        if (pbr_use_specular_color_texture)
            specular_color *= texture(specular_color_texture, uv_of(specular_color_uv)).rgb;
    }
    vec3 f0 = mix(min(reflectance * specular_color, vec3(1.0)) * specular_weight, base.rgb, metallic);
    vec3 diffuse = base.rgb * (1.0 - metallic);

    // Transmitted light is taken out of the diffuse part and, when blending, out of the alpha.
    float transmission = 0.0;
    if (pbr_use_transmission_ext)
        transmission = pbr_transmission_factor * texture(transmission_texture, uv_of(transmission_uv)).r;
    diffuse *= 1.0 - transmission;
    if (pbr_alpha_mode == 2)
        base.a *= 1.0 - transmission;

    float clearcoat = 0.0;
    float clearcoat_roughness = 0.0;
    vec3 clearcoat_n = surface_n;
    if (pbr_use_clearcoat_ext)
    {
        vec2 uv = uv_of(cc_uv);
        clearcoat = pbr_clearcoat_factor;
        clearcoat_roughness = pbr_clearcoat_roughness_factor;
        if (pbr_use_clearcoat_texture)
            clearcoat *= texture(clearcoat_texture, uv).r;
        if (pbr_use_clearcoat_roughness_texture)
            clearcoat_roughness *= texture(clearcoat_roughness_texture, uv).g;
        if (pbr_use_clearcoat_normal_texture)
            clearcoat_n = perturb(surface_n, sample_normal(clearcoat_normal_texture, uv), uv);
    }

    vec3 color = base.rgb;
    if (use_lighting)
    {
        color = ambient_light_color * ambient_light_intensity * (diffuse + f0) * occlusion;
        if (pbr_use_lighting)
        {
            vec3 l = normalize(v_to_light);
            vec3 h = normalize(l + v);
            vec3 radiance = pbr_light_color * pbr_light_intensity;
            vec3 f = fresnel(f0, dot(h, v));
            color += (diffuse * (1.0 - f) + f * specular_lobe(n, h, roughness)) * radiance * max(dot(n, l), 0.0);
            // The clear coat is a second, colourless reflecting layer over the material.
            float coat = clearcoat * fresnel(vec3(0.04), dot(h, v)).x;
            color = color * (1.0 - coat)
                + coat * specular_lobe(clearcoat_n, h, clearcoat_roughness) * radiance * max(dot(clearcoat_n, l), 0.0);
        }
    }
    color += emissive;

    bool debug = true;
    if (debug_base) color = base.rgb;
    else if (debug_uvs) color = vec3(v_uv0, 0.0);
    else if (debug_normal) color = n * 0.5 + 0.5;
    else if (debug_emissive) color = emissive;
    else if (debug_metalness) color = vec3(metallic);
    else if (debug_roughness) color = vec3(roughness);
    else if (debug_specular) color = vec3(specular_weight);
    else if (debug_specular_color) color = specular_color;
    else if (debug_transmission) color = vec3(transmission);
    else if (debug_occlusion) color = vec3(occlusion);
    else if (debug_clearcoat == 1) color = vec3(clearcoat);
    else if (debug_clearcoat == 2) color = vec3(clearcoat_roughness);
    else if (debug_clearcoat == 3) color = clearcoat_n * 0.5 + 0.5;
    else debug = false;

    gl_FragColor = vec4(color, debug ? 1.0 : base.a);
}
