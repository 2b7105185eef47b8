/*
 * Extends Scriban's array functions with helpers over ExpandoObject arrays: pick one element by
 * zero-based index or one-based position, count elements, and slice a range.
 */
using Scriban.Runtime;

using System;
using System.Dynamic;
using System.Linq;

namespace evdaro.Scriban.Functions
{
    public class ArrayFunctions : global::Scriban.Functions.ArrayFunctions
    {
        public static ExpandoObject? GetAtIndex(ExpandoObject[] arr, int index)
        {
            if (arr == null)
                return null;

            // Skipping past the end makes FirstOrDefault return null instead of throwing, and a
            // negative index skips nothing and returns the first element.
            return arr.Skip(index).FirstOrDefault();
        }

        public static ExpandoObject? GetAtPosition(ExpandoObject[] arr, int position)
        {
            // Position is one-based, so position 1 skips nothing and yields the first element.
            return arr.Skip(position - 1).FirstOrDefault();
        }

        public static int Count(ExpandoObject[] arr)
        {
            return arr.Count();
        }

        public static int Length(ExpandoObject[] arr)
        {
            return arr.Length;
        }
        public static ExpandoObject[] Take(ExpandoObject[] arr, int index, int count)
        {
            return arr.Skip(index).Take(count).ToArray();
        }


    }
}
