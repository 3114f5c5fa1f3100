/*
 * Turns a PopupHandler error popup into a form for copying a report to the clipboard. ReportIssue
 * stores the error code and extra data and calls ChangePopup. ChangePopup saves the popup's
 * current texts and OK action, then rewires the OK button to restore them through ChangePopupBack
 * and the additional button to copy the report. The report is key=value lines with app version,
 * error code, device and OS details, Base64-encoded before it is placed on the clipboard.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PopupHandler))]
public class ErrorReporting : MonoBehaviour
{
	private string OriginalPopupText = "";

	private string OriginalOkButtonText = "";

	private string ErrorCodeToReport = "";

	private string AdditionalDataToReport = "";

	private PopupHandler PopupHandlerRef;

	private bool HasBeenReported;

	private Action OriginalOkButtonAction;

	private void OnEnable()
	{
		// RequireComponent guarantees the PopupHandler is present on this object.
		PopupHandlerRef = GetComponent<PopupHandler>();
	}

	private void OnDisable()
	{
		// The additional button is re-enabled on disable only when HasBeenReported is set, and the
		// flag is then cleared.
		if (PopupHandlerRef.AdditionalButton != null && HasBeenReported)
		{
			PopupHandlerRef.AdditionalButton.interactable = true;
			PopupHandlerRef.AdditionalButtonText.GetComponent<DisableableButton>().SetState(true);
		}
		HasBeenReported = false;
	}

	public void ReportIssue(string ErrorCode, string AdditionalData = "")
	{
		// Empty error codes are ignored, as are calls made before OnEnable has set the reference.
		if (PopupHandlerRef != null && !(ErrorCode == ""))
		{
			ErrorCodeToReport = ErrorCode;
			AdditionalDataToReport = AdditionalData;

			string text = "";
			if (InternetConnectionManager.Instance.isConnected() && text != "")
			{
				PopupHandlerRef.AdditionalButton.interactable = false;
				PopupHandlerRef.AdditionalButtonText.text = "PLEASE WAIT...";
			}
			else
			{
				ChangePopup();
			}
		}
	}

	private void HideAdditionalButton()
	{
		PopupHandlerRef.AdditionalButton.gameObject.SetActive(value: false);
	}

	private void ChangePopup()
	{
		PopupHandlerRef.AdditionalButton.interactable = true;
		// The originals are saved before anything is overwritten, so ChangePopupBack can restore
		// them.
		OriginalOkButtonText = PopupHandlerRef.OkButtonText.text;
		OriginalOkButtonAction = PopupHandlerRef.GetOnOkAction();
		OriginalPopupText = PopupHandlerRef.PopupText.text;
		PopupHandlerRef.AdditionalButtonText.text = Localizer.text("COPY_TO_CLIPBOARD").ToUpper();
		PopupHandlerRef.PopupText.text = Localizer.text("PLEASE_COPY_RECORD").ToUpper();
		PopupHandlerRef.OkButtonText.text = Localizer.text("CANCEL").ToUpper();
		PopupHandlerRef.SetOnOkAction(ChangePopupBack);
		PopupHandlerRef.SetOnAdditionalAction(delegate
		{
			CopyToClipBoard();
		});
	}

	private void ChangePopupBack()
	{
		PopupHandlerRef.OkButtonText.text = OriginalOkButtonText;
		PopupHandlerRef.SetOnOkAction(OriginalOkButtonAction);
		PopupHandlerRef.PopupText.text = OriginalPopupText.ToUpper();
		// The additional button is hidden rather than restored, and the saved popup text comes
		// back upper-cased.
		PopupHandlerRef.AdditionalButton.gameObject.SetActive(value: false);
	}

	private void CopyToClipBoard()
	{
		TextEditor textEditor = new TextEditor();
		textEditor.text = BuildReportData();
		textEditor.SelectAll();
		textEditor.Copy();
	}

	private string BuildReportData()
	{
		string text = "";
		text += string.Format("gv={0}\n", Application.version);
		text += string.Format("ec={0}\n", ErrorCodeToReport);
		// The device model is trimmed and URL-escaped so it sits on one line.
		text += string.Format("dm={0}\n", WWW.EscapeURL(SystemInfo.deviceModel.Trim()));
		text += string.Format("osn={0}\n", "android");
		text += string.Format("osv={0}\n", SystemInfo.operatingSystem);
		if (AdditionalDataToReport != "")
		{
			text += string.Format("det={0}\n", AdditionalDataToReport);
		}
		// Base64 of the UTF-8 bytes turns the multi-line report into one copyable string.
		return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
	}
}
