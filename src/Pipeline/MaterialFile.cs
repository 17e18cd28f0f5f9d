/*
 * Parses Wavefront material library text into a MaterialCollection, one SimpleMaterial per newmtl
 * line. ReadToMaterials loops over ConsumeCommand, which reads the keyword bytes of a line and
 * picks a CommandType. The Command constructor then splits the rest of that line into string
 * tokens, and the loop converts them with Command's typed readers onto the current material.
 * Property lines change whichever material the latest newmtl created, so newmtl must come first. A
 * failure while reading or converting is rethrown as a FileFormatException that names the line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Graphics;
using Lycoris.Graphics.Material;
using Microsoft.Xna.Framework;

namespace Lycoris.Pipeline;

public class MaterialFile
{
	/// <summary>
	/// Single read cursor for the whole parse; ConsumeCommand and Command read from it byte by
	/// byte, and its Lines count feeds the error messages.
	/// </summary>
	private readonly ResourceStream stream;

	/// <summary>
	/// A ResourceStream passed in is used as it is, so its current read position carries over; any
	/// other stream is wrapped in a new one.
	/// </summary>
	private MaterialFile(System.IO.Stream stream)
	{
		if (stream is ResourceStream source)
		{
			this.stream = source;
			return;
		}
		this.stream = new ResourceStream(stream);
	}

	public static MaterialFile FromFile(string file)
	{
		// The whole file is read into memory before parsing starts.
		return new MaterialFile(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(file)));
	}

	public static MaterialFile FromStream(System.IO.Stream stream)
	{
		return new MaterialFile(stream);
	}

	/// <summary>
	/// Parses the loaded .mtl file and creates Materials.
	/// </summary>
	/// <returns>Material collection defined in the file.</returns>
	/// <exception cref="T:Lycoris.Core.Exception.FileFormatException">Thrown when cannot parse</exception>
	public MaterialCollection ReadToMaterials()
	{
		// Stays null until the first newmtl; a property line before it throws a
		// NullReferenceException, which the catch below reports as a format error.
		SimpleMaterial material = null;
		MaterialCollection collection = new MaterialCollection();
		try
		{
			Command command;
			// EndOfFile is one shared instance, and != on Command checks reference identity first,
			// so the loop stops exactly when ConsumeCommand returns that instance.
			while ((command = ConsumeCommand(stream)) != Command.EndOfFile)
			{
				string argument;
				switch (command.CommandType)
				{
					case CommandType.NewMaterial:
						// Only the first token is taken, so "newmtl Red Metal" names the material
						// "Red".
						argument = command.String();
						material = new SimpleMaterial(argument);
						collection[argument] = material;
						break;
					case CommandType.AmbientColor:
						material.AmbientColor = command.Vector3();
						break;
					case CommandType.DiffuseColor:
						material.DiffuseColor = command.Vector3();
						break;
					case CommandType.SpecularColor:
						material.SpecularColor = command.Vector3();
						break;
					case CommandType.EmissiveColor:
						material.EmissiveColor = command.Vector3();
						break;
					case CommandType.SpecularExponent:
						material.SpecularExponent = command.Float();
						break;
					case CommandType.Opacity:
						// Opacity already applies the Tr inversion: "d 0.8" and "Tr 0.2" both give
						// 0.8.
						material.Opacity = command.Opacity;
						break;
					case CommandType.TransmissionFilterColor:
						// With varargs, missing components repeat the last one given: "Tf 0.5"
						// gives (0.5, 0.5, 0.5) and "Tf 0.5 0.2" gives (0.5, 0.2, 0.2).
						material.TransmissionFilterColor = command.Vector3(varargs: true);
						break;
					case CommandType.Refraction:
						material.Refraction = command.Float();
						break;
					case CommandType.TextureKd:
						{
							// The index is advanced inside the body to consume the three values
							// after -s, and any other token is loaded as a texture, so the last
							// one wins. For "map_Kd -s 2 2 1 wood.png" the scale is (2, 2, 1) and
							// the texture comes from wood.png.
							for (int i = 0; i < command.Args; i++)
							{
								argument = command.String(i);
								if (argument == "-s")
								{
									material.TextureScale = new Vector3(command.Float(++i), command.Float(++i), command.Float(++i));
								}
								else
								{
									material.Texture = Resources.LoadTexture(argument);
								}
							}
							break;
						}
					case CommandType.Illum:
						material.IlluminationType = command.Int();
						break;
					default:
						// ConsumeCommand never returns Comment or OpacityInverted, and the loop
						// stops on EndOfFile, so no type reaches this branch.
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		catch (Exception exception)
		{
			// This also wraps the FileFormatExceptions thrown by ConsumeCommand, so callers see
			// one outer exception with the original inside it.
			throw new FileFormatException($"Failed to parse command at line {stream.Lines + 1}", exception);
		}
		return collection;
	}

	/// <summary>
	/// Dispatches on the first byte of a line and then reads the rest of the line as arguments.
	/// Comments and blank lines are skipped by recursion, so a long run of them nests calls deeply.
	/// Only '\n' ends a line; a '\r' before it is skipped like a space.
	/// </summary>
	private static Command ConsumeCommand(ResourceStream stream)
	{
		int character = stream.ReadByte();
		if (character == -1)
		{
			return Command.EndOfFile;
		}
		switch (character)
		{
			// The second byte picks the color; the Command constructor then skips one more byte,
			// the separator after the two-letter keyword.
			case 'K':
				character = stream.ReadByte();
				return character switch
				{
					'a' => new Command(CommandType.AmbientColor, stream), 
					'd' => new Command(CommandType.DiffuseColor, stream), 
					's' => new Command(CommandType.SpecularColor, stream), 
					'e' => new Command(CommandType.EmissiveColor, stream), 
					_ => throw new FileFormatException($"Unexpected vertex command: K{(char)character} on line {stream.Lines + 1}"), 
				};
			case 'N':
				character = stream.ReadByte();
				if (character != 'i')
				{
					if (character == 's')
					{
						return new Command(CommandType.SpecularExponent, stream);
					}
				}
				else
				{
					return new Command(CommandType.Refraction, stream);
				}
				throw new FileFormatException($"Unexpected vertex command: N{(char)character} on line {stream.Lines + 1}");
			case 'T':
				character = stream.ReadByte();
				if (character != 'f')
				{
					if (character == 'r')
					{
						return new Command(CommandType.OpacityInverted, stream);
					}
				}
				else
				{
					return new Command(CommandType.TransmissionFilterColor, stream);
				}
				throw new FileFormatException($"Unexpected vertex command: T{(char)character} on line {stream.Lines + 1}");
			case 'd':
				return new Command(CommandType.Opacity, stream);
			// map_Kd is the only texture keyword handled; any other map_K suffix throws.
			case 'm':
				if (!stream.Matches("ap_K", true))
				{
					throw new FileFormatException($"Unexpected expected command on line {stream.Lines + 1}");
				}
				character = stream.ReadByte();
				if (character == 'd')
				{
					return new Command(CommandType.TextureKd, stream);
				}
				throw new FileFormatException($"Unexpected command: map_K{(char)character} on line {stream.Lines + 1}");
			case 'i':
				if (stream.Matches("llum", true))
				{
					return new Command(CommandType.Illum, stream);
				}
				throw new FileFormatException($"Unexpected expected command on line {stream.Lines + 1}");
			case 'n':
				if (stream.Matches("ewmtl", true))
				{
					return new Command(CommandType.NewMaterial, stream);
				}
				throw new FileFormatException($"Unexpected expected command on line {stream.Lines + 1}");
			// The Command is built only to move the stream past the rest of the line; its tokens
			// are discarded.
			case '#':
				new Command(CommandType.Comment, stream, ignoreFirst: false);
				return ConsumeCommand(stream);
			case '\r':
			case '\n':
				return ConsumeCommand(stream);
			// A line that starts with a space, a tab or an unlisted letter throws, so indented
			// lines are rejected.
			default:
				throw new FileFormatException($"Unexpected expected command: {(char)character} on line {stream.Lines + 1}");
		}
	}

	/// <summary>
	/// One parsed line: its type plus the tokens after the keyword, which the typed readers parse
	/// only when they are asked for.
	/// </summary>
	private class Command
	{
		/// <summary>
		/// No-op
		/// </summary>
		public static readonly Command EndOfFile = new Command(CommandType.EndOfFile);
		public readonly CommandType CommandType;
		private readonly List<string> arguments;
		/// <summary>
		/// Set only when a Tr line is turned into an Opacity command, so the Opacity getter returns
		/// 1 minus the value.
		/// </summary>
		public bool Inverted;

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
			// Leading spaces are skipped until the first non-space byte, and repeated spaces later in
			// the line add no empty strings.
			bool lineStart = true;
			while (true)
			{
				int character = stream.ReadByte();
				if (character == -1 || character == '\n')
				{
					break;
				}
				// Only space and '\r' separate tokens; a tab is kept as part of a token.
				if (character == ' ' || character == '\r')
				{
					if (!lineStart && stringBuilder.Length > 0)
					{
						arguments.Add(stringBuilder.ToString());
						stringBuilder.Clear();
					}
					continue;
				}
				// A '#' stops collection for the rest of the line, so trailing comments add no
				// tokens, but reading still runs on to the newline.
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
			// Tr is folded into Opacity here so ReadToMaterials needs only one case, and Inverted
			// records the difference.
			if (commandType == CommandType.OpacityInverted)
			{
				CommandType = CommandType.Opacity;
				Inverted = true;
			}
		}

		/// <summary>
		/// Returns a string of arguments at a location
		/// </summary>
		/// <param name="arg">Argument index, or null for all arguments joined</param>
		public string String(int? arg = 0)
		{
			// With no argument the first token is returned; passing null joins all tokens with
			// single spaces, so tokens "a" and "b" give "a b".
			if (arg.HasValue)
			{
				return arguments[arg.Value];
			}
			return string.Join(" ", arguments);
		}

		public int Int(int arg = 0)
		{
			// Parsed with the current culture, unlike Float.
			return int.Parse(arguments[arg]);
		}

		public float Float(int arg = 0)
		{
			// The invariant culture keeps '.' as the decimal separator whatever the machine locale
			// is.
			return float.Parse(arguments[arg], CultureInfo.InvariantCulture);
		}

		public float Opacity
		{
			get
			{
				// For an inverted line "Tr 0.25" this gives 0.75.
				float opacity = float.Parse(arguments[0], CultureInfo.InvariantCulture);
				if (Inverted)
				{
					opacity = 1f - opacity;
				}
				return opacity;
			}
		}

		/// <summary>
		/// Read in a color 
		/// </summary>
		public Vector3 Color()
		{
			// Components are taken in reverse order: tokens "1 2 3" give (3, 2, 1).
			return new Vector3(Float(2), Float(1), Float());
		}

		public Vector3 Vector3(bool varargs = false)
		{
			float x = Float();
			if (!varargs)
			{
				// Without varargs three tokens are required; fewer make the list indexer throw,
				// and any extra tokens are ignored.
				return new Vector3(x, Float(1), Float(2));
			}
			float y = Args > 1 ? Float(1) : x;
			float z = Args > 2 ? Float(2) : y;
			return new Vector3(x, y, z);
		}

		public Vector2 Vector2()
		{
			return new Vector2(Float(), Float(1));
		}

		private bool Equals(Command other)
		{
			// List<string>.Equals compares references, so two separately parsed commands with the
			// same tokens are not equal.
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
			// object.Equals handles nulls and identical references before it calls the overridden
			// Equals.
			return object.Equals(left, right);
		}

		public static bool operator !=(Command left, Command right)
		{
			return !object.Equals(left, right);
		}
	}

	/// <summary>
	/// OpacityInverted exists only between ConsumeCommand and the Command constructor, which
	/// rewrites it to Opacity.
	/// </summary>
	private enum CommandType
	{
		EndOfFile = 0,
		Comment = 1,
		NewMaterial = 2,
		AmbientColor = 3,
		DiffuseColor = 4,
		SpecularColor = 5,
		EmissiveColor = 6,
		SpecularExponent = 7,
		Opacity = 8,
		OpacityInverted = 9,
		TransmissionFilterColor = 10,
		Refraction = 11,
		TextureKd = 12,
		Illum = 13
	}
}
