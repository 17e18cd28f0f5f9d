using System.Collections.Concurrent;
using System.Text.Json.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Lycoris.Graphics.Meshes;
