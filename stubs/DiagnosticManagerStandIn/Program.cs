// Stand-in for the diagnostic manager, the outside program that hands clients to NormeZo through a
// file handshake (NormeZo.ExternConnectors.ConnectorToDiagnosticManager). It writes one request
// mbp<time>.xml with the client's data into the handshake directory, then lists the answers the
// program writes there (ifdm###.xml and the report PDFs) until a key is pressed.
// Run: mono DiagnosticManagerStandIn.exe <dir> <first name> <last name> <birth date yyyy-MM-dd> <Male|Female> [person number [address1 address2 city zip code]]
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

static class DiagnosticManagerStandIn
{
    static int Main(string[] args)
    {
        if (args.Length < 5)
        {
            Console.WriteLine("usage: DiagnosticManagerStandIn <dir> <first name> <last name> <birth date yyyy-MM-dd> <Male|Female> [person number [address1 address2 city zip code]]");
            return 1;
        }
        string dir = args[0];
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "mbp" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
        XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", Encoding = new UTF8Encoding() };
        using (XmlWriter w = XmlWriter.Create(file, settings))
        {
            w.WriteStartDocument();
            w.WriteStartElement("SaData");
            w.WriteStartElement("ClientInfo");
            w.WriteElementString("FirstName", args[1]);
            w.WriteElementString("LastName", args[2]);
            w.WriteElementString("BirthDate", args[3]);
            w.WriteElementString("Gender", args[4]);
            // Every element the program reads, in its order (it reads them one after the other), empty where not given.
            string given(int i) => args.Length > i ? args[i] : "";
            w.WriteElementString("Address1", given(6));
            w.WriteElementString("Address2", given(7));
            w.WriteElementString("City", given(8));
            w.WriteElementString("ZipCode", given(9));
            w.WriteElementString("PersonNumber", given(5));
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndDocument();
        }
        Console.WriteLine("request written: " + file);
        Console.WriteLine("results in " + dir + " (any key ends):");
        int seen = 0;
        while (!(Console.IsInputRedirected ? false : Console.KeyAvailable))
        {
            string[] results = Directory.GetFiles(dir, "ifdm*.xml");
            Array.Sort(results);
            for (; seen < results.Length; seen++)
                Console.WriteLine(File.ReadAllText(results[seen]));
            if (Console.IsInputRedirected)
                break;
            Thread.Sleep(1000);
        }
        return 0;
    }
}
