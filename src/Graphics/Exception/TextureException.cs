/*
 * Exception type for texture errors, with the usual message and inner-exception constructors.
 */
using System;

namespace Lycoris.Graphics.Exception;

public class TextureException : System.Exception
{
    public TextureException() { }
    public TextureException(string message) : base(message) { }
    public TextureException(string message, System.Exception innerException) : base(message, innerException) { }
}
