/*
 * Declares small types for the parameter table: a float point, enum entries and file options that
 * are tree nodes, and an enumeration of communication kinds.
 */
using System;
using Dorderix.Xml;

namespace Apps.XmlParser.ParamTab
{
    public struct FloatPoint
    {
        public float X;
        public float Y;
    }

    public class EnumEntryLx : BaseNode
    {
        public String Description;
        /// <summary>
        /// Each public field is mirrored by a property with an A suffix, the same convention
        /// Setter.Operate relies on when it sets a property by name.
        /// </summary>
        public String DescriptionA
        {
            get { return Description; }
            set
            {
                Description = value;
            }
        }
        public String DisplayName;
        public String DisplayNameA
        {
            get { return DisplayName; }
            set { DisplayName = value; }
        }
        public int Value;
        public int ValueA
        {
            get { return Value; }
            set { Value = value; }
        }
        public string StringValue;
        public string StringValueA
        {
            get { return StringValue; }
            set { StringValue = value; }
        }
        public override string ToString()
        {
            return DisplayName;
        }
    }

    public class DorderixFileOption : BaseNode
    {
        public string FilterName;
    }

    public enum CommunicationType
    {
        /// <summary>
        /// Apart from None, each value is a separate bit, so kinds can be combined; for example,
        /// TCPClient | Serial gives 9.
        /// </summary>
        None=0,TCPClient=1,TCPServer=2,UDP=4,Serial=8,IO=16,PLC=32,Modbus=64
    }
}
