#!/usr/bin/env python3
"""Packs a GLSL effect into MonoGame's compiled effect format (MGFX, OpenGL profile).

Usage: python3 tools/mgfx.py tools/shaders/basic.fx src/Resources/Lycoris.Basic.mgfx

The description file lists, one per line ('#' starts a comment):
    technique <name>
    vertex <file>  /  pixel <file>            GLSL bodies, next to the description
    attribute <glsl name> <VertexElementUsage> <usage index>
    <vs|ps|vs+ps> <bool|int|float|vec3|vec4|matrix|texture> <name> [initial values]
Parameters keep the listed order. Each non-texture parameter takes its own vec4 slot(s) in the
stage's constant buffer (vs_uniforms_vec4 / ps_uniforms_vec4) and the GLSL sees it through a
#define of the same name; a texture becomes a sampler2D uniform of the same name.
"""
import os
import struct
import sys
import zlib

USAGES = {"Position": 0, "Color": 1, "TextureCoordinate": 2, "Normal": 3, "Binormal": 4, "Tangent": 5}
# type: (EffectParameterClass, EffectParameterType, rows, columns, vec4 slots, GLSL read of slot i)
TYPES = {
    "bool": (0, 1, 1, 1, 1, "({u}[{i}].x != 0.0)"),
    "int": (0, 2, 1, 1, 1, "int({u}[{i}].x)"),
    "float": (0, 3, 1, 1, 1, "{u}[{i}].x"),
    "vec3": (1, 3, 1, 3, 1, "{u}[{i}].xyz"),
    "vec4": (1, 3, 1, 4, 1, "{u}[{i}]"),
    "matrix": (2, 3, 4, 4, 4, "mat4({u}[{i}], {u}[{i}+1], {u}[{i}+2], {u}[{i}+3])"),
    "texture": (3, 7, 0, 0, 0, None),
}
STAGES = ("vs", "ps")


def string(text):
    """.NET BinaryReader string: 7-bit encoded length, then UTF-8."""
    data, size, out = text.encode(), len(text.encode()), b""
    while size >= 0x80:
        out += bytes([size & 0x7F | 0x80])
        size >>= 7
    return out + bytes([size]) + data


def parse(path):
    effect = {"attributes": [], "params": [], "sources": {}}
    for line in open(path):
        words = line.split("#")[0].split()
        if not words:
            continue
        if words[0] == "technique":
            effect["technique"] = words[1]
        elif words[0] in ("vertex", "pixel"):
            stage = "vs" if words[0] == "vertex" else "ps"
            effect["sources"][stage] = open(os.path.join(os.path.dirname(path), words[1])).read()
        elif words[0] == "attribute":
            effect["attributes"].append((words[1], USAGES[words[2]], int(words[3])))
        else:
            kind = TYPES[words[1]]
            values = [float(v) for v in words[3:]]
            if not values and kind[2]:
                # Matrices start as identity, everything else as zero.
                values = [float(i % 5 == 0) for i in range(16)] if words[1] == "matrix" else [0.0] * kind[3]
            effect["params"].append({"stages": words[0].split("+"), "type": words[1], "name": words[2],
                                     "values": values})
    return effect


def pack(effect):
    params, buffers, shaders = effect["params"], [], []
    for stage in STAGES:
        uniform = stage + "_uniforms_vec4"
        prelude, entries, samplers, slot = ["#version 130"], [], [], 0
        for index, param in enumerate(params):
            if stage not in param["stages"]:
                continue
            kind = TYPES[param["type"]]
            if param["type"] == "texture":
                # Texture slot and sampler slot are the sampler's position in this shader.
                prelude.append("uniform sampler2D %s;" % param["name"])
                samplers.append((len(samplers), param["name"], index))
                continue
            prelude.append("#define %s %s" % (param["name"], kind[5].format(u=uniform, i=slot)))
            entries.append((index, slot * 16))
            slot += kind[4]
        if slot:
            prelude.insert(1, "uniform vec4 %s[%d];" % (uniform, slot))
            buffers.append((uniform, slot * 16, entries))
        attributes = effect["attributes"] if stage == "vs" else []
        prelude += ["in vec4 %s;" % name for name, _, _ in attributes]
        source = "\n".join(prelude) + "\n" + effect["sources"][stage]
        shaders.append((stage == "vs", source, samplers, [len(buffers) - 1] if slot else [], attributes))

    body = struct.pack("<i", len(buffers))
    for name, size, entries in buffers:
        body += string(name) + struct.pack("<hi", size, len(entries))
        body += b"".join(struct.pack("<iH", index, offset) for index, offset in entries)
    body += struct.pack("<i", len(shaders))
    for is_vertex, source, samplers, buffer_indices, attributes in shaders:
        code = source.encode("ascii")
        body += struct.pack("<?i", is_vertex, len(code)) + code + bytes([len(samplers)])
        for slot, name, index in samplers:
            body += bytes([0, slot, slot, 0]) + string(name) + bytes([index])
        body += bytes([len(buffer_indices)] + buffer_indices) + bytes([len(attributes)])
        for location, (name, usage, usage_index) in enumerate(attributes):
            body += string(name) + bytes([usage, usage_index]) + struct.pack("<h", location)
    body += struct.pack("<i", len(params))
    for param in params:
        cls, typ, rows, columns = TYPES[param["type"]][:4]
        body += bytes([cls, typ]) + string(param["name"]) + string("") + struct.pack("<i", 0)
        body += bytes([rows, columns]) + struct.pack("<ii", 0, 0)
        body += struct.pack("<%df" % len(param["values"]), *param["values"])
    body += struct.pack("<i", 1) + string(effect["technique"]) + struct.pack("<ii", 0, 1)
    body += string("P0") + struct.pack("<iii???", 0, 0, 1, False, False, False)
    # The device caches effects by this key, so it is taken from the content.
    header = b"MGFX" + bytes([10, 0]) + struct.pack("<i", zlib.crc32(body) & 0x7FFFFFFF)
    return header + body + b"MGFX"


if __name__ == "__main__":
    if len(sys.argv) != 3:
        sys.exit(__doc__)
    with open(sys.argv[2], "wb") as output:
        output.write(pack(parse(sys.argv[1])))
