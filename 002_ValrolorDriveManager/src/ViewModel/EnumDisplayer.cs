/*
 * Display names of the values of an enum type, for the combo boxes of the pages. Each value shows
 * its name, unless an EnumDisplayEntry with the same EnumValue in OverriddenDisplayEntries gives
 * another DisplayString or excludes the value from the list. The entries may be changed after the
 * list was first read (ConnectionDialogViewModel relabels them): DisplayNames is built anew on
 * each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valrolor.DriveManager.ViewModel
{
    public class EnumDisplayer
    {
        private Type type;
        private List<EnumDisplayEntry> overriddenDisplayEntries;

        public EnumDisplayer()
        {
        }

        public Type Type
        {
            get { return type; }
            set
            {
                if (value != null && !value.IsEnum)
                    throw new ArgumentException("EnumDisplayer needs an enum type", "value");
                type = value;
            }
        }

        public List<EnumDisplayEntry> OverriddenDisplayEntries
        {
            get
            {
                if (overriddenDisplayEntries == null)
                    overriddenDisplayEntries = new List<EnumDisplayEntry>();
                return overriddenDisplayEntries;
            }
        }

        /// <summary>
        /// The names to show, in the order of the enum's values, without the excluded ones.
        /// </summary>
        public ReadOnlyCollection<string> DisplayNames
        {
            get
            {
                List<string> names = new List<string>();
                if (type == null)
                    return names.AsReadOnly();
                foreach (string name in Enum.GetNames(type))
                {
                    EnumDisplayEntry entry = OverriddenDisplayEntries.Find(x => x.EnumValue == name);
                    if (entry == null)
                        names.Add(name);
                    else if (!entry.ExcludeFromDisplay)
                        names.Add(entry.DisplayString ?? name);
                }
                return names.AsReadOnly();
            }
        }
    }
}
