using System.Collections.Generic;
using UnityEngine;

namespace BusSimulator.BackendController
{
    /// <summary>
    /// The signed-in player's Facebook side: the profile the Graph API gave and the profile picture.
    /// Both stay null until a profile is fetched (or the picture is read from its saved file).
    /// </summary>
    public class AccountController
    {
        static AccountController _instance;

        /// <summary>
        /// Created on first access, so callers never get null.
        /// </summary>
        public static AccountController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AccountController();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The Facebook profile: id, name and first_name.
        /// </summary>
        public IDictionary<string, object> FacebookUserInfo;

        public Sprite ProfilePicture;

        /// <summary>
        /// True when the logged-in back end account is linked to a Facebook user.
        /// </summary>
        public bool isConnectedWithFB()
        {
            GameController gc = GameController.Instance;
            return gc != null && gc.userAccountInfo != null && gc.userAccountInfo.FacebookInfo != null;
        }
    }
}
