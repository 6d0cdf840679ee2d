/*
 * Screens player text through BWFManager, with no state of its own. The two check methods look up
 * offending words, raise an error popup naming the first match, and return whether any matched.
 * The filter method returns the text with matches wrapped in bold red rich-text tags.
 */
using System.Collections.Generic;
using UnityEngine;
using Crosstales.BWF;
using Crosstales.BWF.Data;
using Crosstales.BWF.Manager;
using Crosstales.BWF.Model;

public class BadWordChecker {

	public static bool CheckBad(string input) {
		List<string> badWords = BWFManager.GetAll(input, ManagerMask.Domain | ManagerMask.Capitals | ManagerMask.Punctuation | ManagerMask.All);
		if(badWords.Count>0) {
			// Only badWords[0] fills the placeholder in the localized message, so any further
			// matches are not shown to the player.
			EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam() {
				mode = PopupMode.Error,
				title = "multiplayer_popup_error_title",
				message = string.Format(GameController.Instance.GetLanguage("multiplayer_popup_badword"), badWords[0]),
				actions = new List<PopupAction>() {
					new PopupAction("OK", null, false, false, null, null, true),
				}
			}));
			return true;
		}
		return false;
	}

	public static bool CheckBadUsername(string input) {
		// Passes the Domain mask alone, a narrower set of masks than CheckBad passes.
		List<string> badWords = BWFManager.GetAll(input, ManagerMask.Domain);
		if(badWords.Count>0) {
			EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam() {
				mode = PopupMode.Error,
				title = "multiplayer_popup_error_title",
				message = string.Format(GameController.Instance.GetLanguage("multiplayer_popup_badword"), badWords[0]),
				actions = new List<PopupAction>() {
					new PopupAction("OK", null, false, false, null, null, true),
				}
			}));
			return true;
		}
		return false;
	}

	public static string FilterBad(string input) {
		// Matches under the BadWord mask come back wrapped in these tags.
		return BWFManager.MarkAll(input, true, "<b><color=red>", "</color></b>", ManagerMask.BadWord);
	}

}
