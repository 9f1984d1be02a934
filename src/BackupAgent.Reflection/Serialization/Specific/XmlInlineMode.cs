/*
 * Three inline modes valued zero to two, so Default is zero.
 */
using System.Xml.Serialization;

namespace BackupAgent.Reflection.Serialization.Specific
{
    public enum XmlInlineMode
    {
        Default,
        Inline,
        Element
    }
}
