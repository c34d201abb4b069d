/*
 * Flattens a list, including nested lists, into a single string whose items are joined by a
 * delimiter. The delimiter is a new line unless one is given. Nested lists are expanded in place,
 * so {1, {2, 3}, 4} with ", " gives "1, 2, 3, 4". An empty list gives "".
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    class ConvertArray
    {
        public static string ArrayToString(IList array)
        {
            return ArrayToString(array, Environment.NewLine);
        }

        /// <summary>
        /// Items are joined through their default string conversion. A null item adds nothing, but
        /// the delimiter after it is still written. The delimiter goes between items only, never
        /// after the last one.
        /// </summary>
        public static string ArrayToString(IList array, string delimeter)
        {
            string result = "";
            for (int i = 0; i < array.Count; i++)
            {
                if (array[i] is IList)
                {
                    // A nested list is flattened with the same delimiter, so its items cannot be
                    // told apart from the outer items in the result.
                    result = result + ArrayToString((IList)array[i], delimeter);
                }
                else
                {
                    result = result + array[i];
                }

                if (i != array.Count - 1)
                    result = result + delimeter;
            }
            return result;
        }

        public static string ArrayToStringGeneric<T>(IList<T> array)
        {
            return ArrayToStringGeneric(array, Environment.NewLine);
        }

        /// <summary>
        /// Works like the non-generic version, except that a nested list is cast to IList&lt;T&gt;,
        /// so it must hold the same element type as the outer list.
        /// </summary>
        public static string ArrayToStringGeneric<T>(IList<T> array, string delimeter)
        {
            string result = "";
            for (int i = 0; i < array.Count; i++)
            {
                if (array[i] is IList)
                {
                    result = result + ArrayToStringGeneric((IList<T>)array[i], delimeter);
                }
                else
                {
                    result = result + array[i];
                }

                if (i != array.Count - 1)
                    result = result + delimeter;
            }
            return result;
        }
    }
}
