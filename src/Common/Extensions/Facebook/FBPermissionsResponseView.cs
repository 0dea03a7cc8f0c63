/*
 * Parses a Facebook permissions JSON response into an array of name and status pairs and answers
 * lookups against it. The array can be filled either by Deseriliaze, which walks a MiniJSON
 * dictionary tree, or by FromJson, which maps the JSON onto the serialized private fields. Fill it
 * one of these ways before calling GetPermission or IsGranted, since both read Permissions.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace Common.Extensions.Facebook
{
    [System.Serializable]
    public class FBPermissionsResponseView
    {
        [SerializeField]
        Permission[] data;

        public FBPermissionsResponseView()
        {
        }

        public Permission[] Permissions { get { return this.data; } }

        /// <summary>
        /// Returns the first entry whose name matches exactly, or null when none does. If a name
        /// appears twice, the earlier entry wins.
        /// </summary>
        public Permission GetPermission( string permission )
        {
            return Permissions.Where( x => x.PermissionName == permission ).FirstOrDefault();
        }

        /// <summary>
        /// Returns false both when the permission is absent and when its status is anything other
        /// than "granted", such as "declined".
        /// </summary>
        public bool IsGranted( string permission )
        {
            var data = Permissions.Where( x => x.PermissionName == permission ).FirstOrDefault();
            if (data != null)
            {
                return data.Status;
            }
            return false;
        }

    #region Serialization

        /// <summary>
        /// Deserilizes the specified json.
        /// </summary>
        /// <param name="json">Json.</param>
        public void Deseriliaze( string json )
        {
            // Expects a root object whose "data" key holds a list of objects; any other shape
            // makes a cast or key lookup throw. Any earlier array is replaced, not merged.
            var dict = (Dictionary<string, object>) Json.Deserialize( json );
            var dics = (List<object>) dict[ "data" ];
            this.data = new Permission[dics.Count];

            for ( int i = 0; i < dics.Count; i ++ )
            {
                this.data[i] = new Permission( (Dictionary<string, object>)dics[i] );
            }
        }

        /// <summary>
        /// Froms the json.
        /// </summary>
        /// <returns>The json.</returns>
        /// <param name="json">Json.</param>
        public static FBPermissionsResponseView FromJson( string json )
        {
            // Matches JSON keys to field names, so the keys must be "data", "permission" and
            // "status".
            return JsonUtility.FromJson<FBPermissionsResponseView>( json );
        }

    #endregion

        [System.Serializable]
        public class Permission
        {
            [SerializeField]
            string permission;

            [SerializeField]
            string status;

            public Permission( Dictionary<string, object> param )
            {
                // Both keys must be present. Status later compares the stored text exactly, so
                // only lowercase "granted" counts as granted.
                this.status = param[ "status" ].ToString();
                this.permission = param[ "permission" ].ToString();
            }

            /// <summary>
            /// Gets the status.
            /// </summary>
            /// <value>The status.</value>
            public bool Status{ get { return this.status == "granted"; } }

            /// <summary>
            /// Gets the name of the permission.
            /// </summary>
            /// <value>The name of the permission.</value>
            public string PermissionName { get { return this.permission; } }
        }
    }
}
