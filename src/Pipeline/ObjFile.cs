/*
 * Parses Wavefront OBJ geometry into an Object3D made of Meshes, each holding SimpleSubMeshes.
 * ReadToObject pulls one line at a time from ConsumeCommand. The v, vn and vt lines fill file-wide
 * position, normal and UV lists. Each f line turns its index triples into deduplicated AnyVertex
 * entries and fan triangles for the submesh being built. A usemtl line closes the current submesh
 * and picks the next material from the libraries loaded so far. An o line closes both the submesh
 * and the mesh, and whatever remains at the end of the file becomes the last submesh and mesh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lycoris.Core.Exception;
using Lycoris.Graphics;
using Lycoris.Graphics.Material;
using Microsoft.Xna.Framework;

namespace Lycoris.Pipeline;

public class ObjFile
{
	private readonly ResourceStream stream;

	private ObjFile(System.IO.Stream stream)
	{
		// Unlike MaterialFile, this always wraps the given stream in a new ResourceStream.
		this.stream = new ResourceStream(stream);
	}

	public static ObjFile FromFile(string file)
	{
		return new ObjFile(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(file)));
	}

	public static ObjFile FromStream(System.IO.Stream stream)
	{
		return new ObjFile(stream);
	}

	/// <summary>
	/// Reads to an object
	/// </summary>
	/// <exception cref="T:Lycoris.Core.Exception.FileFormatException">Parsing Error in File</exception>
	public Object3D ReadToObject()
	{
		// These three lists are never reset, because face indices count every v, vt and vn line
		// from the start of the file.
		List<Vector3> vertexPosition = new List<Vector3>();
		List<Vector3> vertexNormals = new List<Vector3>();
		List<Vector2> vertexUVs = new List<Vector2>();
		// Maps a face corner's index triple to its slot in vertices, so a corner repeated within
		// one submesh is stored only once.
		Dictionary<FaceVertex, uint> vertexIndices = new Dictionary<FaceVertex, uint>();
		List<AnyVertex> vertices = new List<AnyVertex>();
		List<uint> indices = new List<uint>();
		int primitives = 0;
		SimpleMaterial material = null;
		// Clears per-submesh state only. vertices gets a new list rather than Clear, so the list
		// used for the previous AnyVertices is left untouched, while indices can be cleared
		// because CreateSubMesh copied it with ToArray. material goes back to null, so faces after
		// an o line with no usemtl get no material.
		Action ResetLocals = delegate
		{
			vertices = new List<AnyVertex>();
			indices.Clear();
			vertexIndices.Clear();
			primitives = 0;
			material = null;
		};
		// Builds the submesh from the current state and then resets that state, so each call
		// starts the next submesh empty.
		SimpleSubMesh CreateSubMesh()
		{
			SimpleSubMesh result = new SimpleSubMesh(new AnyVertices(vertices), indices.ToArray(), primitives, material);
			ResetLocals();
			return result;
		}
		List<Mesh> meshes = new List<Mesh>();
		Mesh mesh = new Mesh();
		MaterialCollection materialCollection = new MaterialCollection();
		try
		{
			Command command;
			while ((command = ConsumeCommand(stream)) != Command.EndOfFile)
			{
				CommandType commandType = command.CommandType;
				// Relies on the enum order: Vertex through Face sit at or below Face, and
				// EndOfFile and Comment never reach this point.
				if (commandType <= CommandType.Face)
				{
					switch (commandType)
					{
						case CommandType.Vertex:
							vertexPosition.Add(command.Vector3());
							break;
						case CommandType.VertexNormal:
							vertexNormals.Add(command.Vector3());
							break;
						// Example: "vt 0.25 0.75" becomes (0.25, -0.75) after the multiply and
						// (0.25, 0.25) after adding UnitY.
						case CommandType.VertexTexture:
							// OBJ's v runs up from the bottom of the image and a texture's rows down from
							// the top, so (u, v) is kept as (u, 1 - v).
							vertexUVs.Add(command.Vector2() * new Vector2(1, -1) + Vector2.UnitY);
							break;
						case CommandType.Face:
							{
								List<uint> corners = new List<uint>();
								for (int i = 0; i < command.Args; i++)
								{
									FaceVertex faceVertex = command.FaceVertex(i);
									if (!vertexIndices.TryGetValue(faceVertex, out var value))
									{
										value = (uint)vertices.Count;
										vertices.Add(faceVertex.ToAnyVertex(vertexPosition, vertexUVs, vertexNormals));
										vertexIndices[faceVertex] = value;
									}
									corners.Add(value);
								}
								// Fan triangulation from the first corner: corners a b c d give
								// (a, b, c) and (a, c, d), so primitives grows by 2. A face with
								// fewer than three corners adds no triangle, but its vertices are
								// still stored.
								for (int j = 1; j <= corners.Count - 2; j++)
								{
									indices.Add(corners[0]);
									indices.Add(corners[j]);
									indices.Add(corners[j + 1]);
									primitives++;
								}
								break;
							}
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				else if (commandType == CommandType.MaterialLib)
				{
					// The library must appear before the usemtl that names it; otherwise the
					// usemtl lookup has nothing to find.
					materialCollection.Merge(Lycoris.Core.Resources.LoadMaterialCollection(command.String().Replace("./", "")));
				}
				else if (commandType == CommandType.UseMaterial)
				{
					// Faces read before this line keep the old material; an empty submesh, such as
					// one with no faces yet, is dropped.
					SimpleSubMesh subMesh = CreateSubMesh();
					if (!subMesh.IsEmpty)
					{
						mesh.Add(subMesh);
					}
					string materialName = command.String();
					// Everything up to the first ':' is removed, so "lib:Wood" looks up "Wood";
					// only the first token is used.
					int index = materialName.IndexOf(':');
					materialName = index != -1 ? materialName.Substring(index + 1) : materialName;
					material = materialCollection[materialName];
				}
				else if (commandType == CommandType.SmoothShading)
				{
					// Smoothing, line and group lines are only logged, and a g line does not start
					// a new submesh or mesh.
					Console.WriteLine($"Smooth shading: {command.SmoothShading()}");
				}
				else if (commandType == CommandType.Line)
				{
					Console.WriteLine("Line element??");
				}
				else if (commandType == CommandType.Group)
				{
					Console.WriteLine("Group element??");
				}
				else
				{
					if (commandType != CommandType.Object)
					{
						throw new ArgumentOutOfRangeException();
					}
					SimpleSubMesh objectSubMesh = CreateSubMesh();
					if (!objectSubMesh.IsEmpty)
					{
						mesh.Add(objectSubMesh);
					}
					// The mesh is added even when it is empty, so an o line before any face leaves
					// an empty first mesh in the result.
					meshes.Add(mesh);
					ResetLocals();
					mesh = new Mesh();
				}
			}
		}
		catch (Exception exception)
		{
			throw new FileFormatException($"Failed to parse command at line {stream.Lines + 1}", exception);
		}
		// The last submesh and mesh are always flushed, so the result holds at least one mesh.
		SimpleSubMesh cSub = CreateSubMesh();
		if (!cSub.IsEmpty)
		{
			mesh.Add(cSub);
		}
		meshes.Add(mesh);
		stream.Close();
		return new Object3D(meshes);
	}

	private static Command ConsumeCommand(ResourceStream stream)
	{
		int character = stream.ReadByte();
		if (character == -1)
		{
			return Command.EndOfFile;
		}
		switch (character)
		{
			case 'v':
				// For "v " the separator was already read as the dispatch byte, so nothing more is
				// skipped; vn and vt skip the space after their second letter.
				character = stream.ReadByte();
				return character switch
				{
					' ' => new Command(CommandType.Vertex, stream, ignoreFirst: false), 
					'n' => new Command(CommandType.VertexNormal, stream), 
					't' => new Command(CommandType.VertexTexture, stream), 
					_ => throw new FileFormatException($"Unexpected vertex command: v{(char)character} on line {stream.Lines + 1}"), 
				};
			case 'f':
				return new Command(CommandType.Face, stream);
			case 'm':
				if (stream.Matches("tllib", true))
				{
					return new Command(CommandType.MaterialLib, stream);
				}
				throw new FileFormatException($"Unexpected expected command on line {stream.Lines + 1}");
			case 'u':
				if (stream.Matches("semtl", true))
				{
					return new Command(CommandType.UseMaterial, stream);
				}
				throw new FileFormatException($"Unexpected expected command on line {stream.Lines + 1}");
			case '#':
				new Command(CommandType.Comment, stream, ignoreFirst: false);
				return ConsumeCommand(stream);
			case 'o':
				return new Command(CommandType.Object, stream);
			case 'g':
				// ignoreFirst is false, but the following space is still dropped as leading
				// whitespace.
				return new Command(CommandType.Group, stream, ignoreFirst: false);
			case 's':
				return new Command(CommandType.SmoothShading, stream);
			case 'l':
				return new Command(CommandType.Line, stream);
			case '\r':
			case '\n':
				return ConsumeCommand(stream);
			// Any other first byte, indentation included, throws, so only the listed keywords are
			// accepted.
			default:
				throw new FileFormatException($"Unexpected expected command: {(char)character} on line {stream.Lines + 1}");
		}
	}

	private class Command
	{
		/// <summary>
		/// No-op
		/// </summary>
		public static readonly Command EndOfFile = new Command(CommandType.EndOfFile);
		public readonly CommandType CommandType;
		private readonly List<string> arguments;

		/// <summary>
		/// Creates a new command without arguments.
		/// </summary>
		/// <param name="commandType">Type of command</param>
		public Command(CommandType commandType)
		{
			CommandType = commandType;
			arguments = new List<string>();
		}

		public int Args => arguments.Count;

		/// <summary>
		/// Reads the arguments of a command up to the end of the line.
		/// </summary>
		/// <param name="commandType">Type of command</param>
		/// <param name="stream">Stream to read from</param>
		/// <param name="ignoreFirst">Skips the first character</param>
		public Command(CommandType commandType, ResourceStream stream, bool ignoreFirst = true)
			: this(commandType)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			bool collecting = commandType != CommandType.Comment;
			if (ignoreFirst)
			{
				stream.ReadByte();
			}
			bool lineStart = true;
			while (true)
			{
				int character = stream.ReadByte();
				if (character == -1 || character == '\n')
				{
					break;
				}
				if (character == ' ' || character == '\r')
				{
					if (!lineStart && stringBuilder.Length > 0)
					{
						arguments.Add(stringBuilder.ToString());
						stringBuilder.Clear();
					}
					continue;
				}
				if (character == '#')
				{
					collecting = false;
					continue;
				}
				lineStart = false;
				if (collecting)
				{
					stringBuilder.Append((char)character);
				}
			}
			if (stringBuilder.Length > 0)
			{
				arguments.Add(stringBuilder.ToString());
			}
		}

		public FaceVertex FaceVertex(int arg)
		{
			// Splits "p/t/n": "3" gives (3, null, null), "3/5" gives (3, 5, null) and "3//7" gives
			// (3, null, 7), since an empty slot becomes null.
			string[] parts = arguments[arg].Split("/");
			int position = int.Parse(parts[0]);
			int? texture = parts.Length > 1 && parts[1].Length > 0 ? int.Parse(parts[1]) : null;
			return new FaceVertex(position, texture, parts.Length > 2 && parts[2].Length > 0 ? int.Parse(parts[2]) : null);
		}

		/// <summary>
		/// Returns a string of arguments at a location
		/// </summary>
		/// <param name="arg">Argument index</param>
		public string String(int arg = 0)
		{
			return arguments[arg];
		}

		public int Int(int arg = 0)
		{
			return int.Parse(arguments[arg]);
		}

		public float Float(int arg)
		{
			return float.Parse(arguments[arg], CultureInfo.InvariantCulture);
		}

		public int SmoothShading()
		{
			// "off" and "0" map to -1, "on" and "1" map to 0, and any other integer is returned as
			// parsed, so "s 2" gives 2.
			return arguments[0] switch
			{
				"off" => -1, 
				"on" => 0, 
				"0" => -1, 
				"1" => 0, 
				_ => int.Parse(arguments[0]), 
			};
		}

		public Vector3 Vector3()
		{
			// Needs at least three tokens; any further ones, such as a fourth vertex component,
			// are ignored.
			return new Vector3(Float(0), Float(1), Float(2));
		}

		public Vector2 Vector2()
		{
			return new Vector2(Float(0), Float(1));
		}

		private bool Equals(Command other)
		{
			return CommandType == other.CommandType && arguments.Equals(other.arguments);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			return obj.GetType() == GetType() && Equals((Command)obj);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine((int)CommandType, arguments);
		}

		public static bool operator ==(Command left, Command right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(Command left, Command right)
		{
			return !object.Equals(left, right);
		}
	}

	/// <summary>
	/// Value key for one face corner; record equality compares all three indices.
	/// </summary>
	private record FaceVertex(int Position, int? Texture, int? Normal)
	{
		public override string ToString()
		{
			return $"{Position}/{Texture}/{Normal}";
		}

		public override int GetHashCode()
		{
			// Hashing the "p/t/n" text gives equal records equal hashes, matching the record's own
			// Equals.
			return ToString().GetHashCode();
		}

		public AnyVertex ToAnyVertex(List<Vector3> positions, List<Vector2> uvs, List<Vector3> normals)
		{
			// OBJ indices start at 1, hence the -1; a zero or negative index makes the list
			// indexer throw.
			AnyVertex result = new AnyVertex(positions[this.Position - 1]);
			if (Texture.HasValue)
			{
				result.UV = uvs[Texture.Value - 1];
			}
			if (Normal.HasValue)
			{
				result.Normal = normals[Normal.Value - 1];
			}
			return result;
		}
	}

	/// <summary>
	/// Comment is only used while skipping '#' lines.
	/// </summary>
	private enum CommandType
	{
		EndOfFile = 0,
		Comment = 1,
		Vertex = 2,
		VertexNormal = 3,
		VertexTexture = 4,
		Face = 5,
		UseMaterial = 6,
		MaterialLib = 7,
		SmoothShading = 8,
		Line = 9,
		Group = 10,
		Object = 11
	}
}
