# Lycoris.BSDF: Lambert + Blinn-Phong lit material with the glTF maps and extensions.
technique BSDF
vertex bsdf.vert
pixel bsdf.frag

attribute position Position 0
attribute normal Normal 0
attribute tangent Tangent 0
attribute texcoord0 TextureCoordinate 0
attribute texcoord1 TextureCoordinate 1
attribute color Color 0

# Shared with Basic
vs matrix world_view_projection_matrix
ps texture base_texture
ps bool use_base_texture
ps vec4 base_color 1 1 1 1
ps bool use_base_color
ps bool use_vertex_color
ps float alpha 1

# Transforms and lights; the light position arrives multiplied by view * projection.
vs matrix world_inverse_transpose
vs vec3 eye_position
vs vec3 pbr_light_position
ps vec3 pbr_light_color 1 1 1
ps float pbr_light_intensity 1
ps bool pbr_use_lighting 1
ps vec3 ambient_light_color 1 1 1
ps float ambient_light_intensity 1
ps bool use_lighting
ps bool include_normals 1
ps bool include_tangents

# Material
ps int pbr_alpha_mode
ps float pbr_alpha_cutoff 0.5
ps bool pbr_double_sided
ps float pbr_metallic_factor
ps float pbr_roughness_factor 1
ps texture pbr_texture
ps int pbr_uv
ps texture normal_texture
ps bool pbr_use_normal_map
ps int normal_uv
ps vec3 pbr_normal_scale 1 1 1
ps texture occlusion_texture
ps bool pbr_use_occlusion_map
ps int occlusion_uv
ps float pbr_occlusion_strength 1
ps texture emissive_texture
ps bool pbr_use_emissive_map
ps int emissive_uv
ps vec3 pbr_emissive_factor 0 0 0
ps bool pbr_use_ior_ext
ps float pbr_ior 1.5

# KHR_materials_specular
ps bool pbr_use_specular_ext
ps float pbr_specular_factor 1
ps vec3 pbr_specular_color_factor 1 1 1
ps texture specular_texture
ps bool pbr_use_specular_texture
ps int specular_uv
ps texture specular_color_texture
ps bool pbr_use_specular_color_texture
ps int specular_color_uv

# KHR_materials_transmission
ps bool pbr_use_transmission_ext
ps float pbr_transmission_factor
ps texture transmission_texture
ps int transmission_uv

# KHR_materials_clearcoat
ps bool pbr_use_clearcoat_ext
ps float pbr_clearcoat_factor
ps float pbr_clearcoat_roughness_factor
ps texture clearcoat_texture
ps bool pbr_use_clearcoat_texture
ps texture clearcoat_roughness_texture
ps bool pbr_use_clearcoat_roughness_texture
ps texture clearcoat_normal_texture
ps bool pbr_use_clearcoat_normal_texture
ps int cc_uv

# Debug views: the first one set replaces the output colour.
ps bool debug_base
ps bool debug_uvs
ps bool debug_normal
ps bool debug_emissive
ps bool debug_metalness
ps bool debug_roughness
ps bool debug_specular
ps bool debug_specular_color
ps bool debug_transmission
ps bool debug_occlusion
ps int debug_clearcoat
