/*
 * Describes one searchable form field: its name, display label, input type and options.
 */
using System.Collections.Generic;

namespace EPiServerXFormSearchGadget.Models {
    public class InputControlDescriptor {
        public string Name;
        public string Label;
        public InputType InputType;
        public List<KeyValuePair<string, string>> OptionPairs;
    }
}
