/// <summary>
/// Holds the module name and a configuration flag for duplex printing on tab media.
/// </summary>
internal struct Defines
{
    public const string ModuleName = "SHEELA";
}

namespace Ixvera.Dorronex
{
    namespace Sheela
    {
        public interface ISystemConfiguration
        {
            bool CanPrintDuplexOnTabMedia { get; }
        }
    }
}
