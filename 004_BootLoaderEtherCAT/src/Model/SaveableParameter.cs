/*
 * Captures an entry's ID, data type description and value once, in the constructor, so they can be
 * written as Param attributes; Note is always empty.
 */
using System;
using Valrolor.IO.CANopen;

namespace BootLoaderEtherCAT.Model {
    class SaveableParameter {
        private string name;
        private string dataType;
        private Object value;
        private string note;

        public SaveableParameter(ODEntry entry) {
            name = entry.ID;
            dataType = entry.getDataTypeDesc();
            value = entry.getValue();
            note = "";
        }

        public string Name {
            get { return name; }
        }

        public string Type {
            get { return dataType; }
        }

        public Object Value {
            get { return value; }
        }

        public string Note {
            get { return note; }
        }
    }
}
