# Lycoris.Basic: texture x colour x vertex colour, for sprites and shapes.
technique Basic
vertex basic.vert
pixel basic.frag

attribute position Position 0
attribute color Color 0
attribute texcoord TextureCoordinate 0

vs matrix world_view_projection_matrix
ps texture base_texture
ps bool use_base_texture
ps vec4 base_color 1 1 1 1
ps bool use_base_color
ps bool use_vertex_color
ps float alpha 1
