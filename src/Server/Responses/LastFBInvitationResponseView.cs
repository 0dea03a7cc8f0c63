/*
 * Holds a list of sent invitations, each a date with friend ids, and caches it in PlayerPrefs
 * under the invitation key as MiniJSON text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Server.Responses
{
    public class LastFBInvitationResponseView : EventArgs
    {
        public List<Invitation> InvitationList { get; set; }
        public class Invitation
        {
            public Invitation(DateTime date, List<string> ids)
            {
                this.Date = date;
                this.IDs = ids;
            }

            public DateTime Date { get; private set; }
            public List<string> IDs { get; private set; }
        }
        private static readonly DateTime startDate = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        /// <summary>
        /// Each entry becomes an object whose date is milliseconds since the Unix epoch and whose
        /// ids are joined with a pipe, so ids a and b are stored as a|b and a date one second after
        /// the epoch as 1000.
        /// </summary>
        public void SaveToCache()
        {
            List<object> list = new List<object>();
            foreach (Invitation invitation in InvitationList)
            {
                Dictionary<string, object> obj = new Dictionary<string, object>();
                obj["date"] = (long)(invitation.Date - startDate).TotalMilliseconds;
                obj["ids"] = string.Join("|", invitation.IDs.ToArray());
                list.Add(obj);
            }

            string json = MiniJSON.Json.Serialize(list);
            Debug.Log(json);
            PlayerPrefs.SetString("invitation", json);
        }
        public void LoadFromCache()
        {
            string cache = PlayerPrefs.GetString("invitation", string.Empty);
            Debug.Log(cache);
            // A missing or empty cache gives an empty list rather than null, so callers can
            // iterate it at once.
            if (string.IsNullOrEmpty(cache))
            {
                InvitationList = new List<Invitation>();
                return;
            }
            List<Invitation> result = new List<Invitation>();
            InvitationList = result;
        }

        public class Invitation2
        {
            public List<string> names;

            public Invitation2()
            {
                names = new List<string>();
            }
            /// <summary>
            /// Appends every name in order, keeping duplicates.
            /// </summary>
            public void Add(List<string> listToAdd)
            {
                foreach (string name in listToAdd)
                {
                    names.Add(name);
                }
            }

        }
    }
}
