/*
 * A binding that reports through Trigger whether it fires.
 */
namespace Lycoris.Core.Input;

public interface IKeybind
{
    public bool Trigger();
}
