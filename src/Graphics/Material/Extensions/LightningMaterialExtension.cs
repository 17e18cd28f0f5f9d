using Lycoris.Graphics.Shader;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Material.Extensions;
