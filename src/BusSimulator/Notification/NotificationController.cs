using System;
using System.Collections.Generic;
using UnityEngine;

namespace BusSimulator.Notification
{
    /// <summary>
    /// The game's local notifications. When the player leaves the game, the reminder that the stamina
    /// has come back is planted; coming back cancels every planted notification. The device shows them;
    /// here they are kept in Planted.
    /// </summary>
    public static class NotificationController
    {
        public const string StaminaNotification = "notification_stamina";

        /// <summary>
        /// The notifications waiting to be shown, by their language key.
        /// </summary>
        public static readonly List<string> Planted = new List<string>();

        public static void CancelAllNotification()
        {
            Planted.Clear();
        }

        /// <summary>
        /// Plants the stamina reminder, replacing one already planted.
        /// </summary>
        public static void PlantNextStaminaNotification()
        {
            Planted.Remove(StaminaNotification);
            Planted.Add(StaminaNotification);
            Debug.Log("Notification planted: " + StaminaNotification);
        }
    }
}
