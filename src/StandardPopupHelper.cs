using System;
using JalreFen;
using UnityEngine;

/// <summary>
/// Shows the game's standard message pop-ups through UIPopupManager. The pop-up prefab holds a
/// header and a body text and two buttons, found by the child paths set here.
/// </summary>
public class StandardPopupHelper : Singleton<StandardPopupHelper>
{
    [SerializeField]
    private GameObject m_standardPopupPrefab;
    [SerializeField]
    private string m_headerTextPath = "Header";
    [SerializeField]
    private string m_bodyTextPath = "Body";
    [SerializeField]
    private string m_confirmButtonPath = "ConfirmButton";
    [SerializeField]
    private string m_cancelButtonPath = "CancelButton";

    /// <summary>
    /// Yes runs onConfirm (when given) and closes; no only closes.
    /// </summary>
    public void ShowStandardPopup(ProcessedLanguageData.ProcessedString header, ProcessedLanguageData.ProcessedString body, ProcessedLanguageData.ProcessedString confirmText, ProcessedLanguageData.ProcessedString cancelText, Action onConfirm)
    {
        Show(header, body, confirmText, cancelText, true, onConfirm);
    }

    /// <summary>
    /// The cancel button is hidden; OK runs onConfirm (when given) and closes.
    /// </summary>
    public void ShowStandardPopupOKOnly(ProcessedLanguageData.ProcessedString header, ProcessedLanguageData.ProcessedString body, ProcessedLanguageData.ProcessedString okText, Action onConfirm)
    {
        Show(header, body, okText, ProcessedLanguageData.ProcessedString.Empty, false, onConfirm);
    }

    private void Show(ProcessedLanguageData.ProcessedString header, ProcessedLanguageData.ProcessedString body, ProcessedLanguageData.ProcessedString confirmText, ProcessedLanguageData.ProcessedString cancelText, bool showCancel, Action onConfirm)
    {
        UIPopupData data = new UIPopupData();
        data.PopupStartCallback += (UIPopUp popup) =>
        {
            popup.transform.Find(m_headerTextPath).GetComponent<TextSetter>().SetText(header);
            popup.transform.Find(m_bodyTextPath).GetComponent<TextSetter>().SetText(body);

            Transform confirm = popup.transform.Find(m_confirmButtonPath);
            confirm.GetComponentInChildren<TextSetter>().SetText(confirmText);
            confirm.GetComponent<UISelectable>().OnClick += () =>
            {
                // Closed first, so a callback may show another pop-up straight away.
                popup.DismissPopup();
                if (onConfirm != null)
                {
                    onConfirm();
                }
            };

            Transform cancel = popup.transform.Find(m_cancelButtonPath);
            cancel.gameObject.SetActive(showCancel);
            if (showCancel)
            {
                cancel.GetComponentInChildren<TextSetter>().SetText(cancelText);
                cancel.GetComponent<UISelectable>().OnClick += popup.DismissPopup;
            }
        };
        Singleton<UIPopupManager>.Instance.DisplayPopup(m_standardPopupPrefab, data);
    }
}
