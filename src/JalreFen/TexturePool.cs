/*
 * Keeps a pool of textures tied to owner objects and evicts entries to limit how many stay alive.
 * Each new association first runs ClearTextures, which drops entries marked permanently finished.
 * If more than 15 entries remain, it then removes idle ones in insertion order. An entry is
 * protected from this size-based eviction only while its user count is not zero or it is queued
 * for update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalreFen {
	public class TexturePool : Singleton<TexturePool> {
		/// <summary>
		/// Wraps one pooled texture with a user count and queue flags. Use clears the
		/// permanent-finish mark, so a texture picked up again is no longer removed by
		/// ClearPermanentTextures.
		/// </summary>
		public class ActiveTexture {
			private int m_users;
			private Texture m_texture;
			private object m_referenceObject;
			private bool m_ready;
			private bool m_waiting;
			private bool m_permanentlyFinished;

			public ActiveTexture(Texture tex, object referenceObject) {
				m_referenceObject = referenceObject;
				m_texture = tex;
			}

			public void SetWaitingInQueue() {
				m_ready = false;
				m_waiting = true;
			}

			public void SetQueueFinished() {
				m_ready = true;
				m_waiting = false;
			}

			public void Use() {
				m_users++;
				m_permanentlyFinished = false;
			}

			public void StopUse() {
				m_users--;
			}

			/// <summary>
			/// Marks the entry finished only when the count reaches exactly zero; a release while
			/// others still use the texture leaves the mark unset.
			/// </summary>
			public void StopUsePermanent() {
				m_users--;
				if(m_users == 0) {
					m_permanentlyFinished = true;
				}
			}

			public bool IsPermanentlyFinished() {
				return m_permanentlyFinished && m_users == 0;
			}

			public Texture GetTexture() {
				return m_texture;
			}

			public RenderTexture GetRenderTexture() {
				return (RenderTexture)m_texture;
			}

			public object GetReference() {
				return m_referenceObject;
			}

			public int GetUsers() {
				return m_users;
			}

			public bool IsReady() {
				return m_ready;
			}

			public bool IsQueuedForUpdate() {
				return m_waiting;
			}
		}

		public List<ActiveTexture> m_activeRenderTextures = new List<ActiveTexture>();
		public Dictionary<object, ActiveTexture> m_associatedRenderTextures = new Dictionary<object, ActiveTexture>();

		/// <summary>
		/// An object that already has a texture gets a new entry, and the old entry stays in the
		/// list, unmapped, until it is cleared. The new entry is added after clearing, so the list
		/// can hold 16 entries afterwards.
		/// </summary>
		public ActiveTexture AssociateRenderTexture(object relatedObject, Texture texture) {
			ClearTextures();

			ActiveTexture at = null;
			at = new ActiveTexture(texture, relatedObject);
			m_associatedRenderTextures[relatedObject] = at;
			m_activeRenderTextures.Add(at);

			return at;
		}

		/// <summary>
		/// This does not add a user, so the returned texture is not protected from eviction.
		/// </summary>
		public Texture FindAssociatedTextureNotForRender(object relatedObject) {
			ActiveTexture at = null;
			m_associatedRenderTextures.TryGetValue(relatedObject, out at);
			if(at == null) {
				return null;
			}

			return at.GetTexture();
		}

		public Texture UseAssociatedTexture(object relatedObject) {
			ActiveTexture at = null;
			m_associatedRenderTextures.TryGetValue(relatedObject, out at);
			if(at == null) {
				return null;
			}

			at.Use();
			return at.GetTexture();
		}

		public void StopUsingAssociatedTexture(object relatedObject) {
			ActiveTexture at = null;
			m_associatedRenderTextures.TryGetValue(relatedObject, out at);
			if(at != null) {
				at.StopUse();
			}
		}

		public ActiveTexture GetAssociatedTexture(object relatedObject) {
			ActiveTexture at = null;
			m_associatedRenderTextures.TryGetValue(relatedObject, out at);
			return at;
		}

		void RemoveTexture(ActiveTexture at) {
			if(at.GetTexture() is RenderTexture) {
				RenderTexture tex = at.GetRenderTexture();
				tex.Release();
				if(Application.isEditor) {
					Object.Destroy(tex);
				}
			}
			else {
				Object.Destroy(at.GetTexture());
			}
			// The mapping is removed only if it still points at this entry, so evicting a replaced
			// entry does not drop the owner's newer texture.
			ActiveTexture mapped = null;
			if(m_associatedRenderTextures.TryGetValue(at.GetReference(), out mapped) && mapped == at) {
				m_associatedRenderTextures.Remove(at.GetReference());
			}
			m_activeRenderTextures.Remove(at);
		}

		public void ClearPermanentTextures() {
			List<ActiveTexture> toRemove = new List<ActiveTexture>();
			foreach(ActiveTexture at in m_activeRenderTextures) {
				if(at.IsPermanentlyFinished()) {
					toRemove.Add(at);
				}
			}
			foreach(ActiveTexture at in toRemove) {
				RemoveTexture(at);
			}
		}

		public void ClearTextures() {
			Debug.Log("[TexturePool] Pre clear: " + m_activeRenderTextures.Count);
			ClearPermanentTextures();
			if(m_activeRenderTextures.Count > 15) {
				// With 18 entries, up to 3 idle ones are removed, oldest first; if fewer are idle,
				// fewer are removed and the pool stays above 15.
				int numToRemove = m_activeRenderTextures.Count - 15;
				List<ActiveTexture> toRemove = new List<ActiveTexture>();
				foreach(ActiveTexture at in m_activeRenderTextures) {
					if(at.GetUsers() == 0 && !at.IsQueuedForUpdate()) {
						toRemove.Add(at);
						numToRemove--;
						if(numToRemove == 0) {
							break;
						}
					}
				}
				foreach(ActiveTexture at in toRemove) {
					RemoveTexture(at);
				}
			}
			Debug.Log("[TexturePool] Post clear: " + m_activeRenderTextures.Count);
		}
	}
}
