/*
 * Flattens lists into delimited text, recursing into nested lists with the same delimiter, so { 1,
 * { 2, 3 }, 4 } with ", " gives "1, 2, 3, 4".
 */
using System;
using System.Collections.Generic;

namespace BootLoaderEtherCAT.Model {
    class ConvertArray {

        /// <summary>
        /// Defaults the delimiter to Environment.NewLine.
        /// </summary>
        public static string ArrayToString(System.Collections.IList array) {
            return ArrayToString(array, Environment.NewLine);
        }

        public static string ArrayToString(System.Collections.IList array, string delimeter) {
            String retArr = "";
            // The delimiter follows every item except the last, so an empty list gives an empty
            // string and a single item has no delimiter; a null item adds no text but still gets
            // its delimiter.
            for (int i = 0; i < array.Count; i++) {
                if (array[i] is System.Collections.IList) {
                    retArr += ArrayToString((System.Collections.IList)array[i], delimeter);
                }
                else {
                    retArr += array[i]; }
                if (i != (array.Count - 1)) {
                    retArr += delimeter;
                }
            }
            return retArr;
        }

        /// <summary>
        /// Gives the same output as ArrayToString for typed lists; nested lists are handed to the
        /// non-generic version.
        /// </summary>
        public static string ArrayToStringGeneric<T>(IList<T> array) {
            return ArrayToStringGeneric<T>(array, Environment.NewLine);
        }

        public static string ArrayToStringGeneric<T>(IList<T> array, string delimeter) {
            String retArr = "";
            for (int i = 0; i < array.Count; i++) {
                if (array[i] is System.Collections.IList) {
                    retArr += ArrayToString((System.Collections.IList)(object)array[i], delimeter);
                }
                else {
                    retArr += array[i];}
                if (i != (array.Count - 1)) {
                    retArr += delimeter;}
            }
            return retArr;
        }
    }
}
