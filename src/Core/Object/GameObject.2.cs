using System.Text.Json.Serialization;
using Microsoft.Xna.Framework;

using Lycoris.Backend;
using Lycoris.Core;
using Lycoris.Discovery;
using Lycoris.Discovery.Context;
using Lycoris.Discovery.Context.Overlays;
using Lycoris.Logging;
using Lycoris.Pipeline.Resources.Primitives;
using Lycoris.Pipeline.Resources.Text;
using Lycoris.Pipeline.Resources.Image;
using Lycoris.Backend.Editor;
using System.Runtime.CompilerServices;
using Lycoris.Discovery.Annotations;
using Lycoris.Core.Hooks;

namespace Lycoris.Core.Object;
