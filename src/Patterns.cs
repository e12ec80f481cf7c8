/*
 * A list of Pattern objects that gives XmlSerializer a concrete root type for pattern files.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace V10CodeUpg
{
    public class Patterns : List<Pattern>
    {
        public Patterns()
        {
        }
    }
}
