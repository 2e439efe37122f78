/*
 * Declares a logging contract whose four overloads take the source as either a Type or a string,
 * each with or without an exception, plus a message type.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Logging
{
	internal interface ILogger
	{
		void Log(Type source, object message, NortaZa.Log.LogMessageType messageType);
		void Log(Type source, object message, Exception exception, NortaZa.Log.LogMessageType messageType);
		void Log(string source, object message, NortaZa.Log.LogMessageType messageType);
		void Log(string source, object message, Exception exception, NortaZa.Log.LogMessageType messageType);
	}
}
