/*
 * Seven registry root names, valued zero to six in declaration order, with none set explicitly.
 */
using System.Xml.Serialization;

namespace BackupAgent.Reflection.Serialization.Specific
{
    public enum RootRegistryKey
    {
        ClassesRoot,
        CurrentConfig,
        CurrentUser,
        DynData,
        LocalMachine,
        PerformanceData,
        Users
    }
}
