/*
 * Declares a contract for saving one converted PageDocument result.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.Serialization.Formatters.Binary;

namespace Persistence
{
	internal interface IResultWriter
	{
		void Save(Documents.PageDocument convertedResult);
	}
}
