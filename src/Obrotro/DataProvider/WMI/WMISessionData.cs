/*
 * Holds a session row from WMI and a session identifier made of a number and an optional GUID key.
 * SessionUid parses the string key form, leaving Key unset when the string is null or empty. Its
 * ToString shows the key only when one is set.
 */
using Obrotro.DataProvider;
using System;

namespace Obrotro.DataProvider.WMI
{
    public class WMISessionData
    {
        [WMIAttribute("SessionID")]   public uint SessionID;
        [WMIAttribute("SessionKey")]  public string SessionKey;
        [WMIAttribute("StationName")] public string StationName;
    }

    public class SessionUid
    {
        public SessionUid()
        { }

        public SessionUid(uint id)
        {
            this.ID = id;
        }

        public SessionUid(uint id, Guid key)
        {
            this.ID = id;
            this.Key = key;
        }

        public SessionUid(uint id, string key)
        {
            this.ID = id;
            if (!string.IsNullOrEmpty(key))
                this.Key = new Guid(key);
        }

        public Nullable<uint> ID { get; set; }
        public Nullable<Guid> Key { get; set; }

        /// <summary>
        /// Helper method used to get string representation 
        /// </summary>
        public override string ToString()
        {
            if (this.Key.HasValue)
                return string.Format("<{0}> {1}", this.ID, this.Key);
            else
                return this.ID.ToString();
        }
    }
}
