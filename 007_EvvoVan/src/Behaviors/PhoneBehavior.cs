/*
 * Formats an Entry's text against a mask while the user types. Setting Mask records each non-'X'
 * character with its index as a fixed literal. On each text change the handler inserts any literal
 * missing at its index and trims input longer than the mask.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace EvvoVan.Behaviors
{
    public class PhoneBehavior: Behavior<Entry>
    {
        /// <summary>
        /// Map from index to literal built from Mask; null when the mask is empty, which turns
        /// formatting off.
        /// </summary>
        IDictionary<int, char> _positions;
        string _mask = "";

        public string Mask { 
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            Dictionary<int, char> dic = new Dictionary<int, char>();
            for (int i = 0; i < Mask.Length; i++)
            {
                char c = Mask[i];
                // 'X' marks a slot for user input; any other character is a literal.
                if (c != 'X')
                    dic.Add(i, c);
            }
            _positions = dic;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Entry entry = sender as Entry;
            string txt = entry.Text;
            if (string.IsNullOrWhiteSpace(txt) || _positions == null)
                return;
            // Only the last character is dropped; setting Text raises TextChanged again for the
            // shortened text.
            if (txt.Length > _mask.Length)
            {
                entry.Text = txt.Remove(txt.Length - 1);
                return;
            }
            // Example with mask "(XXX)" and text "12": the literal '(' at index 0 differs from
            // '1', giving "(12"; ')' at index 4 lies beyond the text length and is skipped for
            // now.
            foreach (var pair in _positions)
            {
                if (txt.Length >= pair.Key + 1)
                {
                    var value = pair.Value.ToString();
                    if (txt.Substring(pair.Key, 1) != value)
                        txt = txt.Insert(pair.Key, value);
                }
            }
            // Writes back only on a change, so the event raised by the write finds nothing to
            // insert and stops.
            if (entry.Text != txt)
                entry.Text = txt;
        }

    }
}
