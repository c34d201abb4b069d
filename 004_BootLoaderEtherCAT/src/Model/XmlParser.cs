/*
 * Builds CANopen object dictionaries from an XML description: one for the first axis and, when
 * present, one for the second. Each Object element adds its Basic part to a shared list and its
 * CANopen parts to a dictionary chosen by an axis suffix in the ID. After parsing, both
 * dictionaries are sorted and mapped, and second-axis entries take their storage type from the
 * first-axis entry with the same ID. The getters return the results of the last parseOD call, and
 * null before the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using System.Windows;

using Valrolor.IO.CANopen;
using Valrolor.Parser;

namespace BootLoaderEtherCAT.Model
{
   public class XmlParser
    {
        LinkedList<ObjectDictionary> objectDictionaries;
        LinkedList<BasicObject> basicObjectList;

        /// <summary>
        /// Reused across calls; each Load replaces the previous content.
        /// </summary>
        XmlDocument doc = new XmlDocument();

        public void parseOD(String xmlFileName)
        {
            // Fresh lists on every call keep the results of an earlier parse from mixing in.
            objectDictionaries = new LinkedList<ObjectDictionary>();

            ObjectDictionary od_Axis1 = new ObjectDictionary();
            ObjectDictionary od_Axis2 = new ObjectDictionary();

            basicObjectList = new LinkedList<BasicObject>();
            doc.Load(@xmlFileName);

            foreach (XmlNode node in doc.GetElementsByTagName("Object"))
            {
                if (node.HasChildNodes)
                {
                    BasicObject bo = null;

                    // If an Object holds several Basic children, each is listed, but only the last
                    // one is paired with the CANopen entries below.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("Basic"))
                        {
                            bo = new BasicObject(childNode);
                            basicObjectList.AddLast(bo);
                        }
                    }

                    // Objects without a Basic child add no dictionary entries.
                    if (bo != null)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Name.Equals("CANopen"))
                            {
                                CANopenObject co = new CANopenObject(childNode);

                                // Stripping the suffix lets both axes share the same ID, e.g.
                                // "speed_ax2" becomes "speed" and "table_ax2[3]" becomes
                                // "table[3]". Tagged IDs go to od_Axis2 and untagged ones to
                                // od_Axis1.
                                if (co.ID.EndsWith("_ax1") || co.ID.Contains("_ax1["))
                                {
                                    co.ID = co.ID.Replace("_ax1", "");
                                    od_Axis2.addEntry(bo, co);
                                }
                                else if (co.ID.EndsWith("_ax2") || co.ID.Contains("_ax2["))
                                {
                                    co.ID = co.ID.Replace("_ax2", "");
                                    od_Axis2.addEntry(bo, co);
                                }
                                else
                                {
                                    od_Axis1.addEntry(bo, co);
                                }
                            }
                        }
                    }

                }
            }

            // Both dictionaries are sorted and mapped before the findObject lookups below.
            od_Axis1.sort();
            od_Axis2.sort();

            od_Axis1.createMap();
            od_Axis2.createMap();

            this.objectDictionaries.AddFirst(od_Axis1);

            // The second dictionary is added only when it has entries, so a single-axis
            // description yields a one-element list.
            if (od_Axis2.size() > 0)
            {
                foreach (ODEntry odEntry_Axis2 in od_Axis2.GetObjectList())
                {
                    if (!odEntry_Axis2.hasSubEntries())
                    {
                        // Plain entries are matched by their own ID. For entries with sub-entries,
                        // each sub-entry's ID is looked up in the first dictionary instead. When
                        // no match is found, the storage type stays as parsed.
                        ODEntry odEntry_Axis1 = od_Axis1.findObject(odEntry_Axis2.ID);

                        if (odEntry_Axis1 != null)
                        {
                            odEntry_Axis2.StorageType = odEntry_Axis1.StorageType;
                        }
                    }
                    else
                    {
                        foreach (ODSubEntry odSubEntry_Axis2 in odEntry_Axis2.subNodes)
                        {
                            ODEntry odEntry_Axis1 = od_Axis1.findObject(odSubEntry_Axis2.ID);

                            if (odEntry_Axis1 != null)
                            {
                                odSubEntry_Axis2.StorageType = odEntry_Axis1.StorageType;
                            }
                        }
                    }
                }

                this.objectDictionaries.AddLast(od_Axis2);
            }
        }

        public LinkedList<ObjectDictionary> getObjectDictionary()
        {
            return this.objectDictionaries;
        }

        public LinkedList<BasicObject> getBasicObjectList()
        {
            return this.basicObjectList;
        }
   }
}
