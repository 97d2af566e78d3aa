/*
 * Holds one client record (ID, name, a new-or-existing flag) with three lists of untyped row
 * arrays, plus the static list prot that getKlientMitID searches by ID. toString renders the
 * client and each list as indented report text by reading fixed positions out of each array, so
 * whatever fills the lists must keep that layout.
 */
using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using Candyland;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security.Policy;


namespace NormeZo
{
    public class Klient
    {
        /// <summary>
        /// Shared by all instances; getKlientMitID only finds clients that have been added to this
        /// list.
        /// </summary>
        public static List<Klient> prot = new List<Klient>();
        int ourID;
        string name;
        bool neu;
        /// <summary>
        /// toString reads each entry as [0] bool new flag, [2] int ID and [3] string start time;
        /// index 1 is not read there.
        /// </summary>
        public List<object[]> games = new List<object[]>();
        /// <summary>
        /// toString reads each entry as [0] bool new flag, [1] int ID and [2] string start time.
        /// </summary>
        public List<object[]> skripte = new List<object[]>();
        public List<object[]> einzel = new List<object[]>();
        
        public Klient(int ourID, string name, bool neu)
        {
            this.ourID = ourID;
            this.name = name;
            this.neu = neu;
        }
        /// <summary>
        /// Scans in list order and returns the first client whose ID matches, so later duplicates
        /// are never found; returns null when nothing matches.
        /// </summary>
        public static Klient getKlientMitID(int id)
        {
            foreach (Klient client in prot)
            {
                if (client.ourID == id)
                    return client;
            }
            return null;
        }
        /// <summary>
        /// Lower-case name, so it does not override Object.ToString. An element of the wrong type
        /// in any list makes its cast throw InvalidCastException.
        /// </summary>
        public string toString()
        {
            string m = "";
            if (neu)
                m += "Neuer Klient:    ";
            else
                m += "schon Vorhanden:    ";
            m += name + "    ID: " + ourID + "\n";
            m += "     Skripte:";
            // An empty list prints " keine" on the header line; otherwise a newline follows and
            // each entry gets its own indented line.
            if (skripte.Count == 0)
                m += " keine\n";
            else
            {
                m += "\n";
                foreach (object[] s in skripte)
                {
                    if ((bool)s[0])
                        m += "          Neues Skript: ";
                    else
                        m += "          schon Vorhanden: ";
                    m += " Startzeit: " + (String)s[2] + "     ID: " + (int)s[1] + "\n";
                }
            }


            m += "     Einzelmessungen:";
            if (einzel.Count == 0)
                m += " keine\n";
            else
            {
                m += "\n";
                foreach (object[] s in einzel)
                {
                    if ((bool)s[0])
                        m += "          Neue Einzelmessung: ";
                    else
                        m += "          schon Vorhanden: ";
                    m += " Startzeit: " + (String)s[2] + "     ID: " + (int)s[1] + "\n";
                }
            }
            
            
            m += "     Übungen:";
            if (games.Count == 0)
                m += " keine\n";
            else
            {
                m += "\n";
                foreach (object[] g in games)
                {
                    if ((bool)g[0])
                        m += "          Neue Übung: ";
                    else
                        m += "          schon Vorhanden: ";
                    // Game rows sit one position later than script and single-measurement rows: ID
                    // at index 2, start time at index 3.
                    m += " Startzeit: " + (String)g[3] + "     ID: " + (int)g[2] + "\n";
                }
            }
            m += "\n\n";
            return m;
        }
    }
}
