/*
 * Keeps a list of clients and remembers which ordering it is currently sorted in. It also compares
 * two snapshots of the list to find new, renamed and deleted clients. Add and AddRange reset the
 * remembered ordering, and each sortBy method skips the work when the list is already in its
 * ordering. The comparison helpers first sort both lists by the same key and then walk them
 * together, so they reorder the caller's lists as a side effect. write saves a header with a
 * timestamp plus one Client line per entry; read(string) restores only the timestamp, and
 * read(string[], int) parses one Client line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DorleRio
{
    public class BgcClientList : List<BgcClient>
    {
        /// <summary>
        /// Timestamp written to the header; it is set when the list is created and replaced by
        /// read.
        /// </summary>
        DateTime _time = DateTime.Now;
        /// <summary>
        /// Starts as None and must be reset by any change that can break the order, which Add and
        /// AddRange do.
        /// </summary>
        SortMode _sortMode;
        private enum SortMode { None, Name, NameAndBirthday, ID };

        public void Add(BgcClient client)
        {
            _sortMode = SortMode.None;
            base.Add(client);
        }

        public new void AddRange(IEnumerable<BgcClient> collection)
        {
            _sortMode = SortMode.None;
            base.AddRange(collection);
        }

        /// <summary>
        /// Writes "BgnClientList;1.0;", a blank line, "[Header];", a Date line from year down to
        /// second, and then the clients section, overwriting the file.
        /// </summary>
        public void write(string fileName)
        {
            Trace.WriteLineIf(true, "BgcClientList.write 000 : " + fileName);

            List<string> lines = new List<string>();
            lines.Add("BgnClientList;1.0;");
            lines.Add("");
            lines.Add("[Header];");
            lines.Add("Date;" + String.Format("{0};{1};{2};{3};{4};{5}", _time.Year, _time.Month, _time.Day, _time.Hour, _time.Minute, _time.Second));

            write(ref lines);

            File.WriteAllLines(fileName, lines.ToArray());
        }

        /// <summary>
        /// Appends a blank line, "[Clients];", the count, and one line per client through
        /// BgcClient.writeCsv.
        /// </summary>
        public void write(ref List<string> lines)
        {
            lines.Add("");
            lines.Add("[Clients];");
            lines.Add(String.Format("Clients;{0}", Count));

            foreach (BgcClient client in this)
            {
                client.writeCsv(ref lines);
            }
        }

        /// <summary>
        /// Clears the list first, so the list is empty after this call. Only the Date line inside
        /// [Header] is parsed, and reading stops at the first section header other than [Header] or
        /// [Clients].
        /// </summary>
        public void read(string clientMemoryPath)
        {
            Clear();

            string[] lines = File.ReadAllLines(clientMemoryPath);
            bool insideClientsSection = false;
            bool insideHeaderSection = false;

            for (int ixLine = 0; ixLine < lines.Length; ++ixLine)
            {
                string line = lines[ixLine];

                if (line.StartsWith("[Header]"))
                {
                    insideClientsSection = false;
                    insideHeaderSection = true;
                }

                else if (line.StartsWith("[Clients]"))
                {
                    insideClientsSection = true;
                    insideHeaderSection = false;
                }
                else if (line.StartsWith("["))
                {
                    insideClientsSection = false;
                    insideHeaderSection = false;
                    return;
                }

                else if (insideHeaderSection && line.StartsWith("Date"))
                {
                    string[] fields = line.Split(new char[] { ';' });
                    // The six fields after Date are year, month, day, hour, minute and second, in
                    // the order write emits them.
                    _time = new DateTime(int.Parse(fields[1]), int.Parse(fields[2]), int.Parse(fields[3]),
                        int.Parse(fields[4]), int.Parse(fields[5]), int.Parse(fields[6]));
                }
            }
        }

        /// <summary>
        /// Returns ixLine unchanged, so the caller must advance the index; lines that are not
        /// Client lines are ignored.
        /// </summary>
        internal int read(string[] lines, int ixLine)
        {
            BgcClient client = BgcClient.ParseCsv(lines[ixLine]);
            if (client != null) Add(client);
            return ixLine;
        }

        private static int compareByName(BgcClient a, BgcClient b)
        {
            return a.CompareToByName(b);
        }

        private static int compareByNameAndBirthday(BgcClient a, BgcClient b)
        {
            return a.CompareToByNameAndBirthday(b);
        }

        public void sortByName()
        {
            if (_sortMode == SortMode.Name) return;
            Sort(compareByName);
            _sortMode = SortMode.Name;
        }

        public void sortByNameAndBirthday()
        {
            if (_sortMode == SortMode.NameAndBirthday) return;
            Sort(compareByNameAndBirthday);
            _sortMode = SortMode.NameAndBirthday;
        }

        private static int compareByID(BgcClient a, BgcClient b)
        {
            return a.CompareToByID(b);
        }

        public void sortByID()
        {
            if (_sortMode == SortMode.ID) return;
            Sort(compareByID);
            _sortMode = SortMode.ID;
        }

        /// <summary>
        /// Returns the entries of this list whose ID also appears in olderClientList under a
        /// different name.
        /// </summary>
        internal BgcClientList getRenamedClients(BgcClientList olderClientList)
        {
            return getClientsWithSameIdButDifferentName(olderClientList);
        }

        /// <summary>
        /// Returns clients of this list whose name is absent from the older list, minus those that
        /// are renames. With older [1 Lee Ann] and this [1 Lee Anna, 2 Kim Bo], the name check
        /// gives Lee Anna and Kim Bo and the rename check gives Lee Anna, so only Kim Bo is new.
        /// </summary>
        internal BgcClientList getNewClients(BgcClientList olderClientList)
        {
            BgcClientList tmpListWithoutExactClient = olderClientList.getClientsNotInOtherListByName(this);
            BgcClientList tmp = getClientsWithSameIdButDifferentName(olderClientList).getClientsNotInOtherListByName(tmpListWithoutExactClient);
            return tmp;
        }

        /// <summary>
        /// Mirror of getNewClients: returns older clients whose name is gone from this list, minus
        /// older entries whose ID survives under another name.
        /// </summary>
        internal BgcClientList getDeletedClients(BgcClientList olderClientList)
        {
            BgcClientList tmpListWithoutExactClient = getClientsNotInOtherListByName(olderClientList);
            BgcClientList tmp2 = olderClientList.getClientsWithSameIdButDifferentName(this).getClientsNotInOtherListByName(tmpListWithoutExactClient);
            return tmp2;
        }

        /// <summary>
        /// Returns the entries of otherList whose ID has no match in this list. Both lists are
        /// sorted by ID. For each entry of otherList, the scan resumes at indexToConsider, skips
        /// smaller IDs and stops at a larger one. With this [1,3,5] and other [2,3,6], the result
        /// is [2,6].
        /// </summary>
        private BgcClientList getClientsNotInOtherListByID(BgcClientList otherList)
        {
            // this: not in other
            sortByID();
            otherList.sortByID();

            BgcClientList list = new BgcClientList();

            int indexToConsider = 0;
            for (int i = 0; i < otherList.Count; i++)
            {
                bool foundSimilarInThis = false;
                for (int j = indexToConsider; j < this.Count; j++)
                {
                    int comparison = otherList[i].CompareToByID(this[j]);
                    if (comparison == 0)
                    {
                        foundSimilarInThis = true;
                        // Keeping j rather than j + 1 lets a repeated ID in otherList match the
                        // same entry again.
                        indexToConsider = j;
                        break;
                    }
                    else
                        if (comparison < 0) break;
                    else
                    {
                        // An entry of this list that is smaller than the current one is also
                        // smaller than every later one, so it is never scanned again.
                        ++indexToConsider;
                    }
                }
                if (!foundSimilarInThis)
                {
                    list.Add(otherList[i]);
                }
            }

            return list;
        }
        
        /// <summary>
        /// Returns the entries of this list whose ID appears in otherList, using the same sorted
        /// scan; a duplicate ID in otherList adds the matching entry again.
        /// </summary>
        public BgcClientList getClientsByID(BgcClientList otherList)
        {
            sortByID();
            otherList.sortByID();

            BgcClientList list = new BgcClientList();

            int indexToConsider = 0;
            for (int i = 0; i < otherList.Count; i++)
            {
                for (int j = indexToConsider; j < this.Count; j++)
                {
                    int comparison = otherList[i].CompareToByID(this[j]);
                    if (comparison == 0)
                    {
                        list.Add(this[j]);
                        indexToConsider = j;
                        break;
                    }
                    else
                        if (comparison < 0) break;
                    else
                    { 
                        ++indexToConsider;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns entries of this list that share an ID with otherList but differ in last or first
        /// name; the birthday is not compared.
        /// </summary>
        private BgcClientList getClientsWithSameIdButDifferentName(BgcClientList otherList)
        {
            sortByID();
            otherList.sortByID();

            BgcClientList list = new BgcClientList();

            int indexToConsider = 0;
            for (int i = 0; i < otherList.Count; i++)
            {
                for (int j = indexToConsider; j < this.Count; j++)
                {
                    int comparison = otherList[i].CompareToByID(this[j]);
                    if (comparison == 0)
                    {
                        if (otherList[i].CompareToByName(this[j]) != 0)
                            list.Add(this[j]);
                        indexToConsider = j;
                        break;
                    }
                    else
                        if (comparison < 0) break;
                    else
                    { 
                        ++indexToConsider;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Same scan as getClientsNotInOtherListByID but keyed on last and first name, so two
        /// clients with equal names and different IDs count as found.
        /// </summary>
        private BgcClientList getClientsNotInOtherListByName(BgcClientList otherList)
        {
            // this: not in other
            sortByName();
            otherList.sortByName();

            BgcClientList list = new BgcClientList();

            int indexToConsider = 0;
            for (int i = 0; i < otherList.Count; i++)
            {
                bool foundSimilarInThis = false;
                for (int j = indexToConsider; j < this.Count; j++)
                {
                    int comparison = compareByName(otherList[i], this[j]);
                    if (comparison == 0)
                    {
                        indexToConsider = j;
                        foundSimilarInThis = true;
                        break;
                    }
                    else
                        if (comparison < 0) break;
                    else
                    { 
                        ++indexToConsider;
                    }
                }
                if (!foundSimilarInThis)
                {
                    list.Add(otherList[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Same scan, keyed on name first and then on birthday.
        /// </summary>
        private BgcClientList getClientsNotInOtherListByNameAndBirthday(BgcClientList otherList)
        {
            // this: not in other
            sortByNameAndBirthday();
            otherList.sortByNameAndBirthday();

            BgcClientList list = new BgcClientList();

            int indexToConsider = 0;
            for (int i = 0; i < otherList.Count; i++)
            {
                bool foundSimilarInThis = false;
                for (int j = indexToConsider; j < this.Count; j++)
                {
                    int comparison = compareByNameAndBirthday(otherList[i], this[j]);
                    if (comparison == 0)
                    {
                        foundSimilarInThis = true;
                        indexToConsider = j;
                        break;
                    }
                    else
                        if (comparison < 0) break;
                    else
                    {
                        ++indexToConsider;
                    }
                }
                if (!foundSimilarInThis)
                {
                    list.Add(otherList[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Produces one line per client in the list's current order.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            foreach (BgcClient client in this)
            {
                s += client.ToString() + Environment.NewLine;
            }
            return s;
        }
    }
}
