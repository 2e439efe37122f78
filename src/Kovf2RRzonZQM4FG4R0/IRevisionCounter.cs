using System.Xml;

namespace Kovf2RRzonZQM4FG4R0
{
    internal interface IRevisionCounter
    {
        int CountRevisions(XmlDocument document);
    }
}
