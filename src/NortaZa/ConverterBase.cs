using System.Xml.Linq;
using Documents;

namespace NortaZa
{
    /// <summary>
    /// Turns one wrapped hand into a document; a new converter is used for each hand.
    /// </summary>
    internal interface ConverterBase
    {
        void Initialize(string xml);

        string HandId();

        void SetButtonElement(XElement buttonElement);

        PageDocument BuildDocument();
    }
}
