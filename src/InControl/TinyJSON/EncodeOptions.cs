/*
 * Bit flags for encoder output, so PrettyPrint and NoTypeHints can combine.
 */
using System;
namespace InControl.TinyJSON
{
    [Flags]
    public enum EncodeOptions
    {
        None = 0,
        PrettyPrint = 1,
        NoTypeHints = 2
    }
}
