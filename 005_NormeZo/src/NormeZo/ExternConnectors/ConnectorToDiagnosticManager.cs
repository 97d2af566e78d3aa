/*
 * Exchanges client requests and results with an external program through XML files in
 * HandshakeDirectory. A Forms timer polls for mbp*.xml request files and parses each one into a
 * Client. A client that differs from the active one is passed to ChangeClientEvent, and the caller
 * must then answer with RequestFullfilled or RequestRejected, which deletes the file and lets the
 * next request through. Results added by SaveResult are written out as ifdm*.xml files for the
 * active client, and the result list is emptied after each write attempt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeZo.ExternConnectors
{
    public class ConnectorToDiagnosticManager
    {
        /// <summary>
        /// Client whose results are written out; it is set only by RequestFullfilled and cleared
        /// only by StopLogging.
        /// </summary>
        private Client _activeClient;
        /// <summary>
        /// Client parsed from the latest request file. It stays set after the request is answered,
        /// so IsRequestedClient still matches it.
        /// </summary>
        private Client _requestedClient;
        /// <summary>
        /// Full path of the request file being handled; that file is deleted once the request is
        /// answered or found to name the active client.
        /// </summary>
        private string _fileNameProcessed;
        /// <summary>
        /// Set once a request file is parsed and cleared when it is answered, dropped or found
        /// unreadable. Ticks in between return at once, so only one request is in progress at a
        /// time.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Results waiting to be written for the active client; every FinalizeActiveClient call
        /// empties it.
        /// </summary>
        private List<Result> _resultList = new List<Result>();

        public ConnectorToDiagnosticManager()
        {
            IsConnected = false;
            IsLogging = false;
        }

        /// <summary>
        /// Runs Disconnect when the object is collected; Disconnect does nothing unless IsConnected
        /// is true.
        /// </summary>
        ~ConnectorToDiagnosticManager()
        {
            Disconnect();
        }

        /// <summary>
        /// True when the fixed key under SOFTWARE opens in the local machine hive, with the 32-bit
        /// Wow6432Node view tried second.
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.IsInstalled 000");
                string s0 = @"SOFTWARE\INNOFORCE";
                if ((Registry.LocalMachine.OpenSubKey(s0)) != null)
                {
                    return true;
                }
                else
                {
                    s0 = @"SOFTWARE\Wow6432Node\INNOFORCE";
                    if ((Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\INNOFORCE")) != null)
                    {
                        Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.IsInstalled 999 1: key found: {s0}");
                        return true;
                    }
                    else
                    {
                        Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.IsInstalled 999 2: key NOT found: {s0}");
                        return false;
                    }
                }
            }
        }
        public bool IsConnected { get; set; }
        public bool IsLogging { get; set; }
        public string HandshakeDirectory { get; set; }

        /// <summary>
        /// Acts only while IsConnected. It stops polling, writes any pending results for the active
        /// client and clears both flags, but keeps the active client itself.
        /// </summary>
        public void Disconnect()
        {
            if (!IsConnected) return;

            if (m_pollingTimer != null)
            {
                m_pollingTimer.Stop();
                m_pollingTimer = null;
            }
            FinalizeActiveClient();
            IsConnected = false;
            IsLogging = false;
            return;
        }

        /// <summary>
        /// Writes the pending results for the active client and then empties the list in every
        /// case. Results collected while no client is active are therefore dropped rather than kept
        /// for the next client.
        /// </summary>
        private void FinalizeActiveClient()
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.FinalizeActiveClient 000");
            createDiagnosticManagerSendFile();
            _resultList.Clear();
        }

        /// <summary>
        /// Runs one check immediately instead of waiting a full interval, then one every 1000 ms.
        /// </summary>
        internal void StartPolling()
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.StartPolling 000: HandshakeDirectory:{HandshakeDirectory}");
            tickFunction(null,null);
            // A Forms timer ticks on the UI thread (also under Mono, where a WPF DispatcherTimer
            // never ticks), so StartPolling must be called from the UI thread.
            m_pollingTimer = new System.Windows.Forms.Timer();
            m_pollingTimer.Interval = 1000;
            m_pollingTimer.Tick += tickFunction;
            m_pollingTimer.Start();
        }

        /// <summary>
        /// Signature of ChangeClientEvent: the connector and the client that was requested.
        /// </summary>
        public delegate void ChangeClientEventHandler(ConnectorToDiagnosticManager dm, Client c);

        /// <summary>
        /// One finished measurement: its start time, a comment and the name of its PDF file,
        /// written out as one Report element.
        /// </summary>
        public class Result
        {
            public Result(DateTime created, string comment, string reference)
            {
                Created = created;
                Comment = comment;
                Reference = reference;
            }

            public DateTime Created { get; set; }
            public string Comment { get; set; }
            public string Reference { get; set; }
        }

        /// <summary>
        /// Raised from tickFunction when a request names a client that is not active. The handler
        /// must later call RequestFullfilled or RequestRejected, because _isBusy stays set until
        /// then and no further request is taken.
        /// </summary>
        public event ChangeClientEventHandler ChangeClientEvent;
        private volatile System.Windows.Forms.Timer m_pollingTimer;
        
        /// <summary>
        /// Takes the first request file in sort order, so mbp001.xml is served before mbp002.xml. A
        /// request for the client already active is deleted without raising the event. Any other
        /// request keeps its file and the busy flag until the answer arrives.
        /// </summary>
        private void tickFunction(object sender, EventArgs e)
        {
            if (_isBusy) return;
            string[] fileNames = Directory.GetFiles(HandshakeDirectory, "mbp*.xml");
            Array.Sort(fileNames);
            if (fileNames.Length > 0)
            {
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.tickFunction 050: Number of Files:{fileNames.Length}");
                _fileNameProcessed = fileNames[0];
                _isBusy = true;
                // A missing element leaves the matching field at its value from new Client(0); a
                // file that cannot be opened yet is left for a later tick.
                try
                {
                    _requestedClient = parseDiagnosticManagerReceiveFile();
                }
                catch (IOException)
                {
                    _isBusy = false;
                    return;
                }
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.tickFunction 200 : requested client:{_requestedClient}");
                if (!IsActiveClient(_requestedClient))
                {
                    // ask observers to change client, client selection unlikely to fail.
                    Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.tickFunction 200 ChangeClient): is not active => ChangeClientEvent:{_requestedClient}");
                    ChangeClientEvent(this, _requestedClient);
                }
                else
                {
                    Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.tickFunction 200 ChangeClient): is active => delete request");
                    if (_fileNameProcessed != null)
                        File.Delete(_fileNameProcessed);
                    _isBusy = false;
                }
            }
            return;
        }

        /// <summary>
        /// Writes nothing without an active client or without results. Otherwise one file holds the
        /// client's data under ClientInfo and one Report per result under NormeFen. Dates use the
        /// "s" pattern yyyy-MM-ddTHH:mm:ss, and Gender is left empty for values other than Male and
        /// Female.
        /// </summary>
        private void createDiagnosticManagerSendFile()
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.createDiagnosticManagerSendFile 000");
            if (_activeClient == null)
            {
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.createDiagnosticManagerSendFile 999 1: No active client");
                return;
            }
            if (_resultList.Count == 0)
            {
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.createDiagnosticManagerSendFile 999 2: No results");
                return;
            }
            string[] fileNames = Directory.GetFiles(HandshakeDirectory, "ifdm*.xml");
            // The number starts at the count of existing ifdm files, so with ifdm000 and ifdm001
            // present the next is ifdm002; a number already in use is skipped.
            int fileNumber = fileNames.Length;
            string fileName = HandshakeDirectory + @"\" + "ifdm"+fileNumber.ToString("000")+".xml";
            while (File.Exists(fileName))
            {
                fileNumber++;
                fileName = HandshakeDirectory + @"\" + "ifdm"+fileNumber.ToString("000")+".xml";
            }
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.createDiagnosticManagerSendFile 010: write file: {fileName}");
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.createDiagnosticManagerSendFile 011: client: {_activeClient}");
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            // The parameterless UTF8Encoding writes no byte order mark at the start of the file.
            settings.Encoding = new UTF8Encoding();
            using (XmlWriter sw = XmlWriter.Create(fileName, settings))
            {
                sw.WriteStartDocument();
                sw.WriteStartElement("SaData");
                    sw.WriteAttributeString("Version","2");
                    sw.WriteStartElement("ClientInfo");
                        sw.WriteStartElement("FirstName");
                            sw.WriteString(_activeClient.FirstName);
                        sw.WriteEndElement();
                        sw.WriteStartElement("LastName");
                            sw.WriteString(_activeClient.LastName);
                        sw.WriteEndElement();
                        sw.WriteStartElement("BirthDate");
                            sw.WriteString(_activeClient.BirthDay.ToString("s"));
                        sw.WriteEndElement();
                        sw.WriteStartElement("Gender");
                            if (_activeClient.Gender == Client.Genders.Male)
                                sw.WriteString("Male");
                            else if (_activeClient.Gender == Client.Genders.Female)
                                sw.WriteString("Female");
                        sw.WriteEndElement();
                        sw.WriteStartElement("PersonNumber");
                            sw.WriteString(_activeClient.CustomClientID);
                        sw.WriteEndElement();
                    sw.WriteEndElement(); // ClientInfo
                    sw.WriteStartElement("NormeFen");
                    foreach (Result r in _resultList)
                    {
                        sw.WriteStartElement("Report");
                        sw.WriteStartElement("Created");
                        sw.WriteString(r.Created.ToString("s"));
                        sw.WriteEndElement();
                        sw.WriteStartElement("Changed");
                        sw.WriteString(r.Created.ToString("s"));
                        sw.WriteEndElement();
                        sw.WriteStartElement("Comment");
                        sw.WriteString(r.Comment);
                        sw.WriteEndElement();
                        sw.WriteStartElement("Reference");
                        sw.WriteString(r.Reference);
                        sw.WriteEndElement();
                        sw.WriteEndElement();
                    }
                    sw.WriteEndElement(); // NormeFen
                sw.WriteEndElement(); // SaData
                sw.WriteEndDocument();
            }
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.createDiagnosticManagerSendFile 999 9");
        }

        /// <summary>
        /// Reads the request with a forward-only reader in a fixed order: FirstName, LastName,
        /// BirthDate, Gender, Address1, Address2, City, ZipCode, PersonNumber. An element placed
        /// before one already read is not found. Each step has its own catch, so later fields are
        /// still read. XmlReader.Create sits outside every try, so a file that cannot be opened
        /// throws to the caller.
        /// </summary>
        private Client parseDiagnosticManagerReceiveFile()
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.parseDiagnosticManagerReceiveFile 000: file:{_fileNameProcessed}");
            Client client = new Client(0);
            XmlReader reader = XmlReader.Create(_fileNameProcessed);
            try
            {
                reader.ReadToFollowing("FirstName");
                client.FirstName = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "LastName");
                client.LastName = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "BirthDate");
                client.BirthDayAsString = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "Gender");
                string gender=reader.ReadElementContentAsString();
                // Gender is stored in short form: Male becomes "m", Female becomes "w", and any
                // other text leaves the default.
                if (gender == "Male") client.GenderAsString = "m";
                else if (gender == "Female") client.GenderAsString = "w";
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "Address1");
                // When the element is absent, ReadToFollowing leaves the reader at the end of the
                // file. The name check keeps the read from taking text from the wrong node.
                if (reader.Name == "Address1") client.Street = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "Address2");
                if (reader.Name == "Address2") client.Housenumber = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "City");
                if (reader.Name == "City") client.City = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "ZipCode");
                if (reader.Name == "ZipCode") client.ZipCode = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            try
            {
                readToElement(reader, "PersonNumber");
                if (reader.Name == "PersonNumber") client.CustomClientID = reader.ReadElementContentAsString();
            }
            catch (Exception)
            {
            }
            reader.Close();
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.parseDiagnosticManagerReceiveFile 999: client:{client}");
            return client;
        }

        /// <summary>
        /// ReadElementContentAsString leaves the reader on the node after the element, which is
        /// often the next element already. ReadToFollowing would move past that node and look for a
        /// later one, so the reader stays put when it already sits on the wanted element.
        /// </summary>
        private static void readToElement(XmlReader reader, string name)
        {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == name) return;
            reader.ReadToFollowing(name);
        }

        /// <summary>
        /// Answer to a ChangeClientEvent once the switch has happened. Results for the previous
        /// client are written before _activeClient is replaced, so they land under that client.
        /// Then logging starts, the request file is deleted and polling may take the next request.
        /// </summary>
        internal void RequestFullfilled()
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.RequestFullfilled 000");
            FinalizeActiveClient();
            _activeClient = _requestedClient;
            IsLogging = true;
            if (_fileNameProcessed != null)
            {
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.RequestFullfilled() 010 : Delete file {_fileNameProcessed}");
                File.Delete(_fileNameProcessed);
            }
            _isBusy = false;
        }

        /// <summary>
        /// Answer to a ChangeClientEvent when the switch did not happen. The request file is
        /// deleted so it is not offered again, and the active client stays as it was.
        /// </summary>
        internal void RequestRejected()
        {
            if (_fileNameProcessed != null)
            {
                Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.RequestRejected() 010 : Delete file {_fileNameProcessed}");
                File.Delete(_fileNameProcessed);
            }
            _isBusy = false;
        }

        /// <summary>
        /// Prints the script's statistics to a PDF in HandshakeDirectory, named from the client
        /// name, the script name and the start time as yyyy-MM-dd_HH-mm-ss. It then records the
        /// result and writes it out at once, so each saved script gets its own ifdm file with one
        /// Report whose Reference is the PDF name without the directory.
        /// </summary>
        internal void SaveResult(ReadingScript script)
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.SaveResult 000");
            StatsDisplayScriptFourStep stats = new StatsDisplayScriptFourStep(script);
            stats.Load();
            DateTime time = script.StartTime;
            string reference = $"{script.ClientName} - {script.Name} - {time.Year}-{time.Month:00}-{time.Day:00}_{time.Hour:00}-{time.Minute:00}-{time.Second:00}.{"pdf"}";
            string fileName = HandshakeDirectory + @"\" + reference;
            stats.printPdf(fileName);
            stats.Dispose();
            _resultList.Add(new Result(script.StartTime, script.Name, reference));
            FinalizeActiveClient();
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.SaveResult 010: pdf file: {fileName}");
        }

        /// <summary>
        /// Two clients count as the same when first name, last name and birth date are equal.
        /// PersonNumber and address are not compared, and a null on either side never matches.
        /// </summary>
        internal bool IsActiveClient(Client other)
        {
            return _activeClient!=null && other!=null && other.FirstName == _activeClient.FirstName && other.LastName == _activeClient.LastName && other.BirthDay == _activeClient.BirthDay;
        }

        internal bool IsRequestedClient(Client other)
        {
            return _requestedClient != null && other != null && other.FirstName == _requestedClient.FirstName && other.LastName == _requestedClient.LastName && other.BirthDay == _requestedClient.BirthDay;
        }

        /// <summary>
        /// True for either the client in use or the one last requested, even while that request
        /// still waits for an answer.
        /// </summary>
        internal bool IsActiveOrRequestedClient(Client other)
        {
            return IsActiveClient(other) || IsRequestedClient(other);
        }

        /// <summary>
        /// Writes pending results and forgets the active client, so the next request for any
        /// client, even the same one, raises ChangeClientEvent.
        /// </summary>
        internal void StopLogging()
        {
            Trace.WriteLine($"{DateTime.Now}: ConnectorToDiagnosticManager.StopLogging 000");
            FinalizeActiveClient();
            IsLogging = false;
            _activeClient = null;
        }
    }
}
