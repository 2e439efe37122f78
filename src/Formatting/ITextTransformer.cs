/*
 * Declares a contract that maps an input string to a transformed output string.
 */
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Web.Services;
using Microsoft.CSharp;
using log4net.Config;
using System.CodeDom.Compiler;

namespace Formatting
{
	internal interface ITextTransformer
	{
		string Transform(string text);
	}
}
