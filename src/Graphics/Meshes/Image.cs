using System.Collections.Concurrent;
using System.Text.Json.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Lycoris.Graphics.Meshes;
