/*
 * Lists the platform build targets, with None as the default value.
 */
namespace Oblerio
{
    public enum BuildType
    {
        None,
        GooglePlay,
        Amazon,
        GearVR,
        Windows,
        WindowsRift,
        MacOSX
    }
}
