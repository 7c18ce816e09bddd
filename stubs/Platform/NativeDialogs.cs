// Stand-in for the native alert dialogs (Etcetera plug-in and its platform wrapper): alerts print and wait for an answer.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour {
	public static event Action<string> alertButtonClickedEvent;

	internal static void OnAlertButtonClicked(string button) { alertButtonClickedEvent?.Invoke(button); }
}

public class EtceteraPlatformBinding {
	public class Alert {
		public string title;
		public string message;
		public string[] buttons;
	}

	// Alerts shown and not yet answered, oldest first.
	public static readonly List<Alert> PendingAlerts = new List<Alert>();

	public static void ShowAlertWithTitleMessageAndButton(string title, string message, string button) {
		Show(title, message, button);
	}

	public static void ShowAlertWithTitleMessageAndButtons(string title, string message, string positiveButton, string negativeButton) {
		Show(title, message, positiveButton, negativeButton);
	}

	static void Show(string title, string message, params string[] buttons) {
		PendingAlerts.Add(new Alert { title = title, message = message, buttons = buttons });
		Debug.Log("Dialog: " + title + " | " + message + " | [" + string.Join(", ", buttons) + "]");
	}

	// Answers the newest pending alert (the one on top) with the button at that index;
	// false when there is no such alert or button.
	public static bool AnswerPending(int buttonIndex) {
		if (PendingAlerts.Count == 0) {
			return false;
		}
		Alert alert = PendingAlerts[PendingAlerts.Count - 1];
		if (buttonIndex < 0 || buttonIndex >= alert.buttons.Length) {
			return false;
		}
		PendingAlerts.Remove(alert);
		Debug.Log("Dialog answered: " + alert.buttons[buttonIndex]);
		EtceteraAndroidManager.OnAlertButtonClicked(alert.buttons[buttonIndex]);
		return true;
	}
}
