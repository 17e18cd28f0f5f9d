using Microsoft.Xna.Framework;

using Lycoris.Core.Exception;

namespace Lycoris.Graphics.Meshes;
