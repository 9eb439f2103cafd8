/*
 * Operating system names; the default value 0 is None.
 */
namespace Enums
{
    public enum OperatingSystemName
    {
        None,
        Windows,
        Mac,
    }
}
