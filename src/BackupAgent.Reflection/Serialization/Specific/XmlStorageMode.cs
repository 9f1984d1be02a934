/*
 * Storage modes numbered zero to three, with Default sharing Text's value two.
 */
using System;
using System.Xml.Serialization;

namespace BackupAgent.Reflection.Serialization.Specific
{
    public enum XmlStorageMode
    {
        Attribute,
        CData,
        Default = Text,
        Text = 2,
        Comment
    }
}
