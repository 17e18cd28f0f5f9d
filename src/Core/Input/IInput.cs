/*
 * Common contract for pressable inputs: implementers supply IsPressed, and IsReleased comes as its
 * default negation. The interface also carries static Keys constants for the letter keys.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

public interface IInput
{
    static ControllerInput? ControllerInput;

    public bool IsPressed { get; }
    /// <summary>
    /// Default interface member, so implementers need not write it, and code holding a class-typed
    /// reference reaches it only through IInput.
    /// </summary>
    public bool IsReleased => !IsPressed;
    
    #region Keyboard

    /// <summary>
    /// The letter keys as MonoGame Keys values, Q through M in keyboard row order.
    /// </summary>
    public static readonly Keys Q = Keys.Q;
    public static readonly Keys W = Keys.W;
    public static readonly Keys E = Keys.E;
    public static readonly Keys R = Keys.R;
    public static readonly Keys T = Keys.T;
    public static readonly Keys Y = Keys.Y;
    public static readonly Keys U = Keys.U;
    public static readonly Keys I = Keys.I;
    public static readonly Keys O = Keys.O;
    public static readonly Keys P = Keys.P;
    public static readonly Keys A = Keys.A;
    public static readonly Keys S = Keys.S;
    public static readonly Keys D = Keys.D;
    public static readonly Keys F = Keys.F;
    public static readonly Keys G = Keys.G;
    public static readonly Keys H = Keys.H;
    public static readonly Keys J = Keys.J;
    public static readonly Keys K = Keys.K;
    public static readonly Keys L = Keys.L;
    public static readonly Keys Z = Keys.Z;
    public static readonly Keys X = Keys.X;
    public static readonly Keys C = Keys.C;
    public static readonly Keys V = Keys.V;
    public static readonly Keys B = Keys.B;
    public static readonly Keys N = Keys.N;
    public static readonly Keys M = Keys.M;

    #endregion
}
