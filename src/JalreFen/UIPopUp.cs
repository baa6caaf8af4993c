using UnityEngine;

namespace JalreFen {
	/// <summary>
	/// Sits on the root of a pop-up prefab; holds the data it was shown with and closes itself
	/// through the manager.
	/// </summary>
	public class UIPopUp : MonoBehaviour {
		private UIPopupData m_data;

		public void SetUp(UIPopupData data) {
			m_data = data;
			if (m_data != null && m_data.PopupStartCallback != null) {
				m_data.PopupStartCallback(this);
			}
		}

		public void DismissPopup() {
			Singleton<UIPopupManager>.Instance.DismissPopup(this);
		}

		/// <summary>
		/// Called by the manager as the pop-up is removed.
		/// </summary>
		public void OnDismissed() {
			if (m_data != null && m_data.PopupDismissedCallback != null) {
				m_data.PopupDismissedCallback(this);
			}
		}
	}
}
