using System.Collections.Generic;
using UnityEngine;

namespace JalreFen {
	/// <summary>
	/// Creates pop-ups from prefabs under its own transform and keeps them as a stack: the newest is
	/// the current one.
	/// </summary>
	public class UIPopupManager : Singleton<UIPopupManager> {
		private List<UIPopUp> m_popupStack = new List<UIPopUp>();

		/// <summary>
		/// A prefab without a UIPopUp on its root gets one added.
		/// </summary>
		public UIPopUp DisplayPopup(GameObject prefab, UIPopupData data) {
			GameObject go = Instantiate(prefab);
			go.transform.SetParent(transform, false);
			UIPopUp popup = go.GetComponent<UIPopUp>();
			if (popup == null) {
				popup = go.AddComponent<UIPopUp>();
			}
			m_popupStack.Add(popup);
			go.SetActive(true);
			popup.SetUp(data);
			return popup;
		}

		/// <summary>
		/// Closes the newest pop-up; does nothing when none is showing.
		/// </summary>
		public void DismissCurrentPopup() {
			if (m_popupStack.Count > 0) {
				DismissPopup(m_popupStack[m_popupStack.Count - 1]);
			}
		}

		public void DismissPopup(UIPopUp popup) {
			if (m_popupStack.Remove(popup)) {
				popup.OnDismissed();
				Destroy(popup.gameObject);
			}
		}
	}
}
