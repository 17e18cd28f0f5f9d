/*
 * Flag hints. CustomNoHeader includes the Custom bit, so HasFlag(Custom) also holds for it.
 */
namespace Lycoris.Discovery;

[Flags]
public enum PropertyHint
{
    None = 0,
    File = 1 << 0,
    AlwaysRefreshValue = 1 << 1,
    Custom = 1 << 2,

    CustomNoHeader = Custom | 1 << 3,
    Editable = 1 << 4,
    SameLine = 1 << 5,
}
