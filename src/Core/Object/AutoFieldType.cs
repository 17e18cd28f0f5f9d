/*
 * A two-value byte enum that distinguishes Component from Object.
 */
namespace Lycoris.Core.Object;

internal enum AutoFieldType : byte
{
    Component,
    Object
}
