using System;
using UnityEngine;

namespace Common.Extensions.Facebook
{
    [Serializable]
    public class FBFriendInstallsResponseView
    {
        /// <summary>
        /// JsonUtility fills this private field by its name, so the JSON array must be under the
        /// key "data".
        /// </summary>
        [SerializeField] private Install[] data;

        /// <summary>
        /// The installs
        /// </summary>
        public Install[] Installs
        {
            get { return data; }
        }

        /// <summary>
        /// Initializes the <see cref="FBFriendInstallsResponseView"/> class from JSON.
        /// </summary>
        /// <param name="json">The json.</param>
        public static FBFriendInstallsResponseView FromJson(string json)
        {
            // JsonUtility ignores unknown keys and leaves missing ones at their defaults.
            return JsonUtility.FromJson<FBFriendInstallsResponseView>(json);
        }

        [Serializable]
        public class Install
        {
            /// <summary>
            /// These field names must match the JSON keys "id" and "installed" exactly.
            /// </summary>
            [SerializeField] private string id;
            [SerializeField] private bool installed;
            
            /// <summary>
            /// Gets the installed.
            /// </summary>
            /// <value>The installed.</value>
            public bool Installed
            {
                get { return installed; }
            }

            /// <summary>
            /// Gets the identifier.
            /// </summary>
            /// <value>The identifier.</value>
            public string ID
            {
                get { return id; }
            }
        }
    }
}
