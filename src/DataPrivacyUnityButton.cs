/*
 * Click handler that forwards to the linked DataPrivacyButton's onClick when
 * InternetConnectionManager reports a connection and the button is interactable. Without a
 * connection it shows a popup with localized, upper-cased text and an error code, an OK action
 * that closes the popup and a report action that sends that code through the popup's
 * ErrorReporting component.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

public class DataPrivacyUnityButton : MonoBehaviour
{
    public PopupHandler noConnectionPopup;
    public DataPrivacyButton dataPrivacyButton;

    public void DataPrivacyUnityButtonClicked()
    {
        if (InternetConnectionManager.Instance.isConnected())
        {
            if (dataPrivacyButton.interactable)
            {
                dataPrivacyButton.onClick.Invoke();
            }
        }
        else
        {
            // Looked up before the popup opens so the report callback can capture it.
            var ErrorReportingRef = noConnectionPopup.GetComponent<ErrorReporting>();
            noConnectionPopup.DisableAndroidBackButton();
            noConnectionPopup.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE").ToUpper(),
                Localizer.text("SYS_NO_CONNECTION_MESSAGE").ToUpper() + "\n(error: 0.100.0)", "InternetConnectionCheckPopup",
                Localizer.text("OK").ToUpper(), "", Localizer.text("REPORT_ISSUE"), "", false, true, false,
                () =>
                {
                    noConnectionPopup.ClosePopup();
                },
                null,
                () =>
                {
                    ErrorReportingRef.ReportIssue("0.100.0");
                }
            );
            // Set after ShowPopup; the OK callback closes the popup itself through ClosePopup, and
            // the back button is hidden.
            noConnectionPopup.AutoCloseOnButtonClick = false;
            noConnectionPopup.BackButton.gameObject.SetActive(false);
        }
    }
}
