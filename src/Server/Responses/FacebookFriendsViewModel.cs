using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Server.Responses
{
    /// <summary>
    /// Facebook friends response view model.
    /// </summary>
    public class FacebookFriendsViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Server.Responses.FacebookFriendsViewModel"/> class.
        /// </summary>
        /// <param name="json">Json.</param>
        public FacebookFriendsViewModel( string json )
        {
            // Throws if "data" or "paging" is missing, or if the values have unexpected types.
            var root = (Dictionary<string, object>)Json.Deserialize( json );
            var data = (List<object>)root[ "data" ];

            Friends = new List<Friend>();

            for ( var i = 0; i < data.Count; i ++ )
            {
                Friends.Add( new Friend( (Dictionary<string, object>)data[i] ) );
            }

            // The presence of "next" decides whether there is another page, but the value kept is
            // the "after" cursor and not the link.
            var paging = (Dictionary<string, object>) root[ "paging" ];
            if( paging.ContainsKey( "next" ) )
            {
                // Also needs "cursors" with an "after" entry whenever "next" is present.
                Next = ((Dictionary<string, object>)paging[ "cursors" ])[ "after" ].ToString();
            }
            else
            {
                // An empty string, never null, signals the last page; IsNextPageAvaiable tests for
                // this.
                Next = string.Empty;
            }
        }

        /// <summary>
        /// Gets the friends.
        /// </summary>
        /// <value>The friends.</value>
        public List<Friend> Friends { get; private set; }

        /// <summary>
        /// Gets the next.
        /// </summary>
        /// <value>The next.</value>
        public string Next { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is next page avaiable.
        /// </summary>
        /// <value><c>true</c> if this instance is next page avaiable; otherwise, <c>false</c>.</value>
        public bool IsNextPageAvaiable { get { return !string.IsNullOrEmpty( Next ); } }

        /// <summary>
        /// Pushs the friend list.
        /// </summary>
        /// <param name="fbFriends">Fb friends.</param>
        public void PushFriendList( FacebookFriendsViewModel fbFriends )
        {
            // Appends the other page's friends and takes over its cursor, so merging the last page
            // clears the cursor. Duplicate friends are not filtered out.
            Friends.AddRange( fbFriends.Friends );
            Next = fbFriends.Next;
        }

        /// <summary>
        /// Friend.
        /// </summary>
        public class Friend
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Server.Responses.FacebookFriendsViewModel+Friend"/> class.
            /// </summary>
            /// <param name="dic">Dic.</param>
            public Friend( Dictionary<string, object> dic )
            {
                // Every friend needs id, first_name, name and a nested picture.data.url, otherwise
                // a KeyNotFoundException or cast exception stops the whole page from loading.
                Id = dic[ "id" ].ToString();
                FirstName = dic[ "first_name" ].ToString();
                Name = dic[ "name" ].ToString();
                Picture = ((Dictionary<string, object>)((Dictionary<string, object>)dic[ "picture" ])[ "data" ])[ "url" ].ToString();
            }

            /// <summary>
            /// Gets the identifier.
            /// </summary>
            /// <value>The identifier.</value>
            public string Id { get; private set; }

            /// <summary>
            /// Gets the first name.
            /// </summary>
            /// <value>The first name.</value>
            public string FirstName { get; private set; }

            /// <summary>
            /// Gets the picture.
            /// </summary>
            /// <value>The picture.</value>
            public string Picture { get; private set; }

            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <value>The name.</value>
            public string Name { get; private set; }
        }
    }
}
