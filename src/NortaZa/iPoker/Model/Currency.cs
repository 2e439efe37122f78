/*
 * The only currency; the serializer writes it as the text USD.
 */
namespace NortaZa.iPoker.Model
{
    public enum Currency
    {
        USD
    }
}
