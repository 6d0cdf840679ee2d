using System.IO;
using BusSimulator.Core;
using DeadMosquito.AndroidGoodies;
using UnityEngine;

namespace BusSimulator.GarageMode
{
    /// <summary>
    /// The garage's livery tab (with the livery template and tutorial links of GarageMenu). The
    /// image picked with the device gallery or the in-game file browser becomes the custom livery
    /// of the player's bus and shows on it.
    /// </summary>
    public class LiverySubMenu : GarageSubMenu
    {
        public override void ShowTab()
        {
            gameObject.SetActive(true);
            tabIndicator.SetActive(true);
        }

        public override void HideTab()
        {
            gameObject.SetActive(false);
            tabIndicator.SetActive(false);
        }

        public override void HideTab(int targetTab)
        {
            HideTab();
        }

        public override void ShowNativeApp()
        {
            AGGallery.PickImageFromGallery(result => OnFilePicked(result.OriginalPath), error => Debug.Log("picker - " + error));
        }

        /// <summary>
        /// Stores the picked image as the custom livery of the player's bus and shows it; nothing
        /// picked (an empty path) changes nothing.
        /// </summary>
        public override void OnFilePicked(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            var player = GameController.Instance.player;
            string busID = player.selectedBusID;

            BusLiveryModel busLiveryModel = player.settings.customLivery.GetLivery(busID);

            if (busLiveryModel == null)
            {
                busLiveryModel = new BusLiveryModel { busID = busID };
                player.settings.customLivery.liveries.Add(busLiveryModel);
            }

            busLiveryModel.liveryName = Path.GetFileName(filePath);
            busLiveryModel.liveryFile = filePath;
            player.SaveToPlayerPref();

            TitleScreenController.Instance.LoadBus.SetLivery(busID, busLiveryModel.liveryName, busLiveryModel.liveryFile, true);
        }
    }
}
