/*
 * Frame points where a pending task may be resolved; Any combines both.
 */
namespace Lycoris.Core.Async;

[Flags]
public enum AsyncCompletionStep : byte
{
    BeforeUpdate = 1,
    BeforeDraw = 2,
    Any = BeforeUpdate | BeforeDraw
}
