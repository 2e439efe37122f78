/*
 * Without XmlEnum attributes, the serializer writes these member names as they are.
 */
namespace NortaZa.iPoker.Model
{
    public enum CardsType
    {
        Pocket,
        Flop,
        Turn,
        River
    }
}
