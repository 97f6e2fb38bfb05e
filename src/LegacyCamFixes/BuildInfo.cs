/*
 * Constants read by the MelonInfo attribute and used to prefix setting identifiers.
 */
namespace LegacyCamFixes
{
    public static class BuildInfo
    {
        public const string Name = "LegacyCamFixes";
        public const string Author = "PeltaRa";
        public const string Version = "1.0.1";
    }
}
