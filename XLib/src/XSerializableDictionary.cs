/*
 * A Dictionary that takes part in XML serialization through IXmlSerializable, under the root
 * element "dictionary".
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XLib
{
    [XmlRoot("dictionary")]
    public partial class XSerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XSerializableDictionary()
        {
        }
    }
}
