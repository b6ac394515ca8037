/*
 * A fluent builder of string-keyed values, made via Create. Each Add stores its value as a string,
 * formatting bools and numbers with the invariant culture, and returns the same instance for
 * chaining.
 */
using System.Collections.Generic;
using System.Globalization;


namespace TorroVel
{
    public class TrackVars
    {
        private Dictionary<string, string> backingMap = new Dictionary<string, string>();

        private TrackVars()
        {
        }

        public Dictionary<string, string> BackingMap
        {
            get { return backingMap; }
        }

        public TrackVars Add(string key, string value)
        {
            // Dictionary.Add throws on a duplicate key, and a null value throws on ToString.
            this.backingMap.Add(key, value.ToString());
            return this;
        }

        public TrackVars Add(string key, bool value)
        {
            // A bool is stored as True or False.
            this.Add(key, value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public TrackVars Add(string key, decimal value)
        {
            this.Add(key, value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public TrackVars Add(string key, double value)
        {
            this.Add(key, value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public static TrackVars Create()
        {
            return new TrackVars();
        }
    }
}
