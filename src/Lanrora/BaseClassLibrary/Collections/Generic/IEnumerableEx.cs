using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrora.BaseClassLibrary.Collections.Generic
{
    /// <summary>
    /// Class encapuslating 'extension' methods for IEnumerable<T> (i.e. Collection of Ts) that
    /// are hard to find in BCL into one place.
    /// </summary>
    public static class IEnumerableEx
    {
        /// <summary>
        /// Extension method to make distinct more flexible.
        /// regular distinct works only on IEqualityComparer interfaces whereas at times we may use
        /// delegate based predicates for testing equality.  This extension converts the delegate
        /// predicate into a IEqualityComparer interface based object and invokes Distinct for us.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> sequence, Func<T, T, bool> comparer)
        {
            // Every item hashes alike, so Distinct asks the delegate about each pair.
            return sequence.Distinct(new ComparerObject<T>(comparer));
        }

        /// <summary>
        /// Another extension method to help with Prepend an item on a list.
        /// Given a sequence, create another sequence with the same elements as the source sequence but with the
        /// specified value value prepended.  The extension "yield-return"'s a sequence of IEnumerables with the
        /// value first and then followed by the values from the sequence passed in.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> sequence, T value)
        {
            // Runs lazily: nothing, not even the prepended value, is produced until the result is
            // enumerated.
            yield return value;
            foreach (T item in sequence)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Append a value to a sequence.
        /// Given a sequence, create another sequence with the same elements as the source sequence but with the
        /// specified value value appended. the extension "yield-return"'s a sequence of IEnumerables with the
        /// values from the sequence passed in first and then followed by the value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> sequence, T value)
        {
            // Appends one value; the source is read again on each enumeration of the result.
            foreach (T item in sequence)
            {
                yield return item;
            }
            yield return value;
        }

        /// <summary>
        /// Drops every element equal to value, not just the first, using object.Equals.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> sequence, T value)
        {
            return sequence.Where(x => !Equals(x, value));
        }

        public static IEnumerable<T> ExceptWhere<T>(this IEnumerable<T> sequence, Func<T, bool> predicate)
        {
            return sequence.Where(x => !predicate(x));
        }
        
        /// <summary>
        /// This is probably only relevant when we try parallel processing and will need
        /// to "freeze" a sequence.
        /// Since it forces execution of the query, it can impact startup time.
        /// This extension helps us filter out side effects in the enumeration passed in.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerable<T> CopyShallow<T>(this IEnumerable<T> source)
        {
            // Enumerates the source once now, so later changes to it and side effects of
            // re-enumeration no longer show.
            return source.ToArray();
        }

        /// <summary>
        /// Nice and simple extension to help with:  does the "source enumeration" contain
        /// any of the items provided in the "targets" enumeration.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="targets"></param>
        /// <returns></returns>
        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> targets)
        {
            // Scans source once per target, so cost grows with the product of the two lengths; an
            // empty targets gives false.
            return targets.Any(x => source.Contains(x));
        }

        /// <summary>
        /// Nice and simple extension to help with:  does the "source enumeration" contain
        /// any of the items provided in the "targets" enumeration with the specified equality comparer.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="targets"></param>
        /// <returns></returns>
        public static bool ContainsAny<T>(this IEnumerable<T> source,
            IEnumerable<T> targets, IEqualityComparer<T> comparer)
        {
            return targets.Any(x => source.Contains(x, comparer));
        }

        /// <summary>
        /// String join extension for what would normally be a string array effectively.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string StringJoin(this IEnumerable<string> source, string separator)
        {
            return String.Join(separator, source.ToArray());
        }

        /// <summary>
        /// Hidden subclass to encapsulate invocation of delegates that are then used as predicates
        /// to create IEqualityComparer object for use with Distinct extension method implemented by
        /// IEnumerable<T>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        private class ComparerObject<T> : IEqualityComparer<T>
        {
            private Func<T, T, bool> comparer;

            public ComparerObject(Func<T, T, bool> comparer)
            {
                this.comparer = comparer;
            }
            public bool Equals(T x, T y)
            {
                return comparer(x, y);
            }

            /// <summary>
            /// One hash for all, since no hash can be derived from the delegate; Equals decides.
            /// </summary>
            public int GetHashCode(T obj)
            {
                return 0;
            }
        }
    }
}
