namespace Lycoris.Core;

/// <summary>
/// Width and height in whole pixels; default is 0×0.
/// </summary>
public readonly record struct Size(int Width, int Height);
