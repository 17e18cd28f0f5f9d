// Stand-in for the SharpFont FreeType binding, backed by StbTrueTypeSharp.

namespace SharpFont;

/// <summary>
/// The handle faces are opened under, like FreeType's FT_Library. StbTrueTypeSharp keeps no shared
/// state, so the library holds nothing; it exists so callers open faces as they would with FreeType.
/// </summary>
public sealed class Library;
