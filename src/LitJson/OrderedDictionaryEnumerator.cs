/*
 * Wraps a generic enumerator of string-keyed JsonData pairs so that it can be consumed through the
 * non-generic IDictionaryEnumerator interface. Moving and resetting are forwarded to the wrapped
 * enumerator.
 */
using System.Collections;
using System.Collections.Generic;
                
namespace LitJson
{
    class OrderedDictionaryEnumerator :
						IEnumerator,
						IDictionaryEnumerator
    {
        IEnumerator<KeyValuePair<string,JsonData>> list_enumerator;


        public object Current {
            get { return Entry; }
        }


        /// <summary>
        /// Builds a new DictionaryEntry from the wrapped enumerator's current pair on each read;
        /// Current returns this same entry boxed.
        /// </summary>
        public DictionaryEntry Entry {
            get { 
                KeyValuePair<string,JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key {
            get { return list_enumerator.Current.Key; }
        }

        public object Value {
            get { return list_enumerator.Current.Value; }
        }


        public OrderedDictionaryEnumerator(IEnumerator<KeyValuePair<string,JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }


        public bool MoveNext()
        {
            // The position is held only by the wrapped enumerator, so MoveNext and Reset behave
            // exactly as it does.
            return list_enumerator.MoveNext ();
        }

        public void Reset()
        {
            list_enumerator.Reset();
        }
    }
}
