/*
 * Contract for anything that counts the revisions an XmlDocument holds.
 */
using System.Xml;

namespace Revisions
{
    internal interface IRevisionCounter
    {
        int CountRevisions(XmlDocument document);
    }
}
