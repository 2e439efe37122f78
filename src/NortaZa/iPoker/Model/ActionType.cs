using System.Xml.Serialization;

namespace NortaZa.iPoker.Model
{
    /// <summary>
    /// The document writes the iPoker action codes.
    /// </summary>
    public enum ActionType
    {
        Undefined,
        [XmlEnum("0")] Fold,
        [XmlEnum("1")] SB,
        [XmlEnum("2")] BB,
        [XmlEnum("3")] Call,
        [XmlEnum("4")] Check,
        [XmlEnum("5")] Bet,
        [XmlEnum("15")] Ante,
        [XmlEnum("23")] RaiseTo,
        Straddle
    }
}
