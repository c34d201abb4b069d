/*
 * Reads an XML object list into two object dictionaries and a list of basic objects. parseOD loads
 * the file, and for each Object element with a Basic child it builds a BasicObject and files every
 * CANopen child under it. CANopen IDs with an axis suffix go into a separate axis dictionary with
 * the suffix removed. After both dictionaries are sorted and mapped, axis entries copy their
 * StorageType from the entry with the same ID in the main dictionary. The getters return null
 * until parseOD has run.
 */
using Valrolor.IO.CANopen;
using Valrolor.Parser;
using System;
using System.Collections.Generic;
using System.Xml;

namespace BootLoaderEtherCAT.Model
{
    public class XmlParser
    {
        private XmlDocument doc = new XmlDocument();
        private LinkedList<ObjectDictionary> objectDictionaries;
        private LinkedList<BasicObject> basicObjectList;

        public XmlParser()
        {

        }



        public void parseOD(String xmlFileName)
        {
            objectDictionaries = new LinkedList<ObjectDictionary>();
            ObjectDictionary od = new ObjectDictionary();
            ObjectDictionary subODax = new ObjectDictionary();

			//BasicObjects
			basicObjectList = new LinkedList<BasicObject>();

			doc.Load(xmlFileName);
			XmlNodeList nodelist = doc.GetElementsByTagName("Object");

			foreach (XmlNode node in nodelist)
			{
				if (node.HasChildNodes)
				{
					// If an Object has several Basic children, each is added to the list, but only
					// the last one is paired with the CANopen entries.
					BasicObject basicObject = null;

					//BasicObject
					foreach (XmlNode childNode in node)
					{
						if (childNode.Name.Equals("Basic"))
						{
							basicObject = new BasicObject(childNode);
							basicObjectList.AddLast(basicObject);
						}
					}

					if (basicObject != null)
					{
						//CANopen
						foreach (XmlNode childNode in node)
						{
							if (childNode.Name.Equals("CANopen"))
							{
								CANopenObject CANopenOD = new CANopenObject(childNode);
								// Replace strips every occurrence of the suffix, so Speed_ax1
								// becomes Speed and Table_ax1[2] becomes Table[2], which lets axis
								// IDs match main IDs.
								if (CANopenOD.ID.EndsWith("_ax1") || CANopenOD.ID.Contains("_ax1["))
								{
									CANopenOD.ID = CANopenOD.ID.Replace("_ax1", "");
									subODax.addEntry(basicObject, CANopenOD);
								}

								//Workaround for DS2020
								else if (CANopenOD.ID.EndsWith("_ax2") || CANopenOD.ID.Contains("_ax2["))
								{
									CANopenOD.ID = CANopenOD.ID.Replace("_ax2", "");
									subODax.addEntry(basicObject, CANopenOD);
								}
								//Workaround END
								else
								{
									od.addEntry(basicObject, CANopenOD);
								}
							}
						}
					}
				}
			}

			od.sort();
			subODax.sort();
			od.createMap();
			subODax.createMap();

			// The main dictionary always comes first, and the axis dictionary is appended second
			// only when it holds entries.
			objectDictionaries.AddFirst(od);
			if (subODax.size() > 0)
			{
				foreach (ODEntry entry in subODax.GetObjectList())
				{
					if (!entry.hasSubEntries())
					{
						ODEntry originalEntry = od.findObject(entry.ID);
						if (originalEntry != null)
							entry.StorageType = originalEntry.StorageType;
					}
					else
					{
						foreach (ODEntry subEntry in entry.subNodes)
						{
							ODEntry originalSubEntry = od.findObject(subEntry.ID);
							if (originalSubEntry != null)
								subEntry.StorageType = originalSubEntry.StorageType;
						}
					}
				}
				objectDictionaries.AddLast(subODax);
			}
        }

        public LinkedList<ObjectDictionary> getObjectDictionary()
        {
            return objectDictionaries;
        }

        public LinkedList<BasicObject> getBasicObjectList()
        {
            return basicObjectList;
        }


    }
}
