/*
 * Loads an object-dictionary XML file and turns it into BasicObject records and one or more
 * ObjectDictionary instances. For each Object element with a Basic child, every CANopen child is
 * paired with that BasicObject and routed by the suffix of its ID (_ax1, _ax2, _grid or none) into
 * one of three dictionaries, with the suffix removed. The file name decides the mode: a name
 * containing "gridod" yields only the sorted, mapped grid dictionary; otherwise the application
 * dictionary comes first and the axis-2 dictionary follows only if it received entries, after
 * inheriting storage types. parseOD must run before the getters, which return its results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Valrolor.IO.CANopen;



namespace Valrolor.Parser
{
    /// <summary>
    /// Represents the XML parser which parses through the te OD files.
    /// </summary>
    public class XmlParser
    {
        /// <summary>
        /// Top level xml document object.
        /// </summary>
        XmlDocument doc = new XmlDocument() { XmlResolver = null };

        /// <summary>
        /// Null until parseOD runs; rebuilt on each call, holding one or two dictionaries in normal
        /// mode and exactly one in grid mode.
        /// </summary>
        LinkedList<ObjectDictionary> objectDictionaries;

        /// <summary>
        /// Every Basic element in document order, including ones whose Object has no CANopen child.
        /// </summary>
        LinkedList<BasicObject> basicObjectList;

        /// <summary>
        /// Constructor of the XmlParser class.
        /// </summary>
        public XmlParser() { }

        public void parseOD(string xmlFileName)
        {
            objectDictionaries = new LinkedList<ObjectDictionary>();
            ObjectDictionary app_od = new ObjectDictionary();
            ObjectDictionary ax2_od = new ObjectDictionary();
            ObjectDictionary grid_od = new ObjectDictionary();

            basicObjectList = new LinkedList<BasicObject>();
            try
            {
                // Open the specified file; a file that cannot be loaded is reported to the caller
                doc.Load(xmlFileName);
            }
            catch (Exception)
            {
                // Rethrowing keeps the original exception and stack; by this point both lists were
                // already replaced with empty ones, so the getters return empty lists after a
                // failed load.
                throw;
            }

            foreach (XmlNode obj in doc.GetElementsByTagName("Object"))
            {
                if (obj.HasChildNodes)
                {
                    // If an Object holds several Basic elements, each is added to the list, but
                    // only the last one is paired with the CANopen children.
                    BasicObject tempBasic = null;

                    foreach (XmlNode n in obj)
                    {
                        if (n.Name.Equals("Basic"))
                        {
                            tempBasic = new BasicObject(n);
                            this.basicObjectList.AddLast(tempBasic);
                        }
                    }
                    if (tempBasic != null)
                    {
                        foreach (XmlNode n in obj)
                        {
                            if (n.Name.Equals("CANopen"))
                            {
                                CANopenObject tempCADV = new CANopenObject(n);
                                // The suffix decides the target dictionary: "speed_ax1" becomes
                                // "speed" and "tab_ax1[2]" becomes "tab[2]". Replace removes every
                                // occurrence, and _ax1 is tested before _ax2 and _grid.
                                if (tempCADV.ID.EndsWith("_ax1") || tempCADV.ID.Contains("_ax1["))
                                {
                                    tempCADV.ID = tempCADV.ID.Replace("_ax1", "");
                                    app_od.addEntry(tempBasic, tempCADV);
                                }
                                else if (tempCADV.ID.EndsWith("_ax2") || tempCADV.ID.Contains("_ax2["))
                                {
                                    tempCADV.ID = tempCADV.ID.Replace("_ax2", "");
                                    ax2_od.addEntry(tempBasic, tempCADV);
                                }
                                else if (tempCADV.ID.EndsWith("_grid") || tempCADV.ID.Contains("_grid["))
                                {
                                    tempCADV.ID = tempCADV.ID.Replace("_grid", "");
                                    grid_od.addEntry(tempBasic, tempCADV);
                                }
                                else
                                {
                                    // IDs without a recognised suffix belong to the application
                                    // dictionary.
                                    app_od.addEntry(tempBasic, tempCADV);
                                }
                            }
                        }
                    }
                }
            }

            // Only the file name is checked, lower-cased, so "Sys_GridOD.xml" selects grid mode
            // while a folder named gridod does not.
            string fileName = System.IO.Path.GetFileName(xmlFileName).ToLower();

            bool gridMap = false;
            if (fileName.IndexOf("gridod") != -1)
                gridMap = true;

            // Sorting happens before createMap, so the grid map is built from the sorted entries.
            if (gridMap)
                grid_od.sort();

            if (!gridMap)
            {
                app_od.createMap();
                ax2_od.createMap();
            }
            else
                grid_od.createMap();

            if (!gridMap)
            {
                objectDictionaries.AddFirst(app_od);

                // Entries without sub-entries are matched by their own ID; for entries with
                // sub-entries each sub-entry's ID is looked up instead. Anything not found in the
                // application dictionary keeps its current storage type.
                if (ax2_od.size() > 0)                           //Copy the storage types from the APP OD to AX2 OD
                {
                    foreach (ODEntry o in ax2_od.GetObjectList())
                    {
                        if (!o.hasSubEntries())
                        {
                            ODEntry objectFromApp = app_od.findObject(o.ID);
                            if (objectFromApp != null)
                                o.StorageType = objectFromApp.StorageType;
                        }
                        else
                        {
                            foreach (ODSubEntry so in o.subNodes)
                            {
                                ODEntry objectFromApp = app_od.findObject(so.ID);
                                if (objectFromApp != null)
                                    so.StorageType = objectFromApp.StorageType;
                            }
                        }
                    }
                    objectDictionaries.AddLast(ax2_od);
                }

            }
            else //We have grid system, so the grid OD is the only element in the list
                objectDictionaries.AddFirst(grid_od);

        }

        /// <summary>
        /// Returns null if parseOD has not been called yet.
        /// </summary>
        public LinkedList<ObjectDictionary> getObjectDictionary()
        {
            return objectDictionaries;
        }

        /// <summary>
        /// Returns the basic object list
        /// </summary>
        /// <returns>Returns the basic object linked list</returns>
        public LinkedList<BasicObject> getBasicObjectList()
        {
            return basicObjectList;
        }
    }


}
