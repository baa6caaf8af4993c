using UnityEngine;

namespace JalreFen {
	/// <summary>
	/// Base of the scene singletons: Instance is the one object of T in the scene, found on first use
	/// and held until it is destroyed.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
		private static T s_instance;

		public static T Instance {
			get {
				if (s_instance == null) {
					s_instance = FindObjectOfType<T>();
				}
				return s_instance;
			}
		}
	}
}
