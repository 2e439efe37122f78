// Stand-in for the licence server: answers every SOAP request on the given address with a SOAP
// fault, so every licence check is refused. Usage: LicenseServer.exe http://127.0.0.1:PORT/
using System;
using System.Net;
using System.Text;

internal static class Program
{
    private const string Fault =
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
        "<faultcode>soap:Server</faultcode><faultstring>The serial is not registered.</faultstring>" +
        "</soap:Fault></soap:Body></soap:Envelope>";

    private static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8731/");
        listener.Start();
        Console.WriteLine("Licence server stand-in refusing every request on " + string.Join(" ", listener.Prefixes));
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Console.WriteLine("Refused " + context.Request.Headers["SOAPAction"]);
            byte[] body = Encoding.UTF8.GetBytes(Fault);
            context.Response.StatusCode = 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
