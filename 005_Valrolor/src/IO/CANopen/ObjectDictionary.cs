using System;
using System.Collections.Generic;
using Valrolor.Parser;

namespace Valrolor.IO.CANopen
{
    /// <summary>
    /// Holds the ODEntry objects of one axis, one entry per index. Entries can be
    /// looked up by ID string (after createMap) or by index and subindex.
    /// </summary>
    public class ObjectDictionary
    {
        // Offset between the first and second axis objects (0x6040 -> 0x6840)
        private const short SECOND_AXIS_SHIFT = 0x800;
        // Offset between the axis and grid objects (0x6000 -> 0x7000)
        private const short GRID_SHIFT = 0x1000;

        private List<ODEntry> objectList = new List<ODEntry>();
        private Dictionary<int, ODEntry> indexMap = new Dictionary<int, ODEntry>();
        private Dictionary<string, ODEntry> idMap;

        ///-------------------------------------------------------------
        /// <summary> Adds a parsed object. A further object with an index already
        /// present is attached to that entry as subentries.
        /// </summary>
        public void addEntry(BasicObject basic, CANopenObject canopen)
        {
            ODEntry entry;
            if (indexMap.TryGetValue(canopen.getIndex(), out entry))
            {
                entry.addSubEntry(basic, canopen);
                idMap = null;
            }
            else
                add(new ODEntry(basic, canopen));
        }

        private void add(ODEntry entry)
        {
            objectList.Add(entry);
            if (!indexMap.ContainsKey(entry.getIndex()))
                indexMap.Add(entry.getIndex(), entry);
            idMap = null;
        }

        ///-------------------------------------------------------------
        /// <summary> Builds the ID lookup used by findObject(string). Entries with
        /// subentries are reached through the IDs of their subentries.
        /// </summary>
        public void createMap()
        {
            idMap = new Dictionary<string, ODEntry>();
            foreach (ODEntry entry in objectList)
            {
                mapID(entry);
                if (entry.hasSubEntries() && entry.subNodes != null)
                    foreach (ODSubEntry sub in entry.subNodes)
                        mapID(sub);
            }
        }

        private void mapID(ODEntry entry)
        {
            if (!string.IsNullOrEmpty(entry.ID) && !idMap.ContainsKey(entry.ID))
                idMap.Add(entry.ID, entry);
        }

        /// <summary> Orders the entries by index </summary>
        public void sort()
        {
            objectList.Sort();
        }

        /// <summary> Returns the number of entries (indexes) </summary>
        public int size()
        {
            return objectList.Count;
        }

        /// <summary> Returns the entry list itself (not a copy) </summary>
        public List<ODEntry> GetObjectList()
        {
            return objectList;
        }

        ///-------------------------------------------------------------
        /// <summary> Returns the entry or subentry with the given ID, or null
        /// </summary>
        public ODEntry findObject(string id)
        {
            if (id == null)
                return null;
            if (idMap == null)
                createMap();

            ODEntry entry;
            if (idMap.TryGetValue(id, out entry))
                return entry;
            return null;
        }

        /// <summary> Returns the entry with the given index, or null </summary>
        public ODEntry findObject(int index)
        {
            ODEntry entry;
            if (indexMap.TryGetValue(index, out entry))
                return entry;
            return null;
        }

        ///-------------------------------------------------------------
        /// <summary> Returns the subentry with the given subindex, the entry itself
        /// for a variable with subindex 0, or null
        /// </summary>
        public ODEntry findObject(int index, int subindex)
        {
            ODEntry entry = findObject(index);
            if (entry == null)
                return null;

            if (entry.hasSubEntries() && entry.subNodes != null)
            {
                foreach (ODSubEntry sub in entry.subNodes)
                    if (sub.getSubindex() == subindex)
                        return sub;
                return null;
            }
            return subindex == 0 ? entry : null;
        }

        public ODEntry GetODEntry(int index, int subindex)
        {
            return findObject(index, subindex);
        }

        ///-------------------------------------------------------------
        /// <summary> Returns a copy whose second axis indexes are shifted back to the
        /// first axis ones (e.g. 0x6840 -> 0x6040)
        /// </summary>
        public ObjectDictionary ShiftedClone()
        {
            ObjectDictionary od = new ObjectDictionary();
            foreach (ODEntry entry in objectList)
            {
                ODEntry copy = (ODEntry)entry.Clone();
                copy.ShiftBackEntry(-SECOND_AXIS_SHIFT);
                od.add(copy);
            }
            od.sort();
            od.createMap();
            return od;
        }

        ///-------------------------------------------------------------
        /// <summary> Returns a copy whose grid indexes are shifted back to the
        /// axis ones (e.g. 0x7040 -> 0x6040)
        /// </summary>
        public ObjectDictionary ShiftedCloneGrid()
        {
            ObjectDictionary od = new ObjectDictionary();
            foreach (ODEntry entry in objectList)
            {
                ODEntry copy = (ODEntry)entry.Clone();
                copy.ShiftBackGrid(-GRID_SHIFT);
                od.add(copy);
            }
            od.sort();
            od.createMap();
            return od;
        }
    }
}
