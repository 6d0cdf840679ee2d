/*
 * Builds localized popups with one OK button and sends them through the event system; SimplePopup
 * fills a UIEvent.ShowPopup with translated title, message and action, and the other two methods
 * call it with fixed text keys and a popup mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popups : MonoBehaviour {
	
	public static void SimplePopup(PopupMode mode, string label, string content, System.Action onOkCallback = null)
	{
		UIEvent.ShowPopup popup = new UIEvent.ShowPopup ();
		popup.parameter = new PopupParam ();
		popup.parameter.mode = mode;

		// label and content are language keys, translated through GameController.Instance.
		popup.parameter.title = GameController.Instance.GetLanguage (label);
		popup.parameter.message = GameController.Instance.GetLanguage (content);

		if(onOkCallback != null)
		{
			popup.parameter.actions = new List<PopupAction>(){new PopupAction("popup_ok", onOkCallback)};
		}
		else
		{
			// With no callback, a no-op action still gives the popup its single OK action.
			popup.parameter.actions = new List<PopupAction>(){new PopupAction("popup_ok", () => {})};
		}
		
		EventManager.TriggerEvent(popup);
	}
	
	public static void ModVehicleFreeRunOnly()
	{
		SimplePopup (PopupMode.Error, "popup_mod_vehicle_offline_only_title", "popup_mod_vehicle_offline_only_text");
	}
	
	public static void ModBetaInfoText()
	{
		SimplePopup (PopupMode.Notification, "popup_mod_vehicle_offline_only_title", "popup_mod_vehicle_offline_only_text");
	}
}
