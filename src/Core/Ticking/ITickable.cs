using Lycoris.Discovery;

namespace Lycoris.Core.Ticking;
