/*
 * Holds state for one inline reply: the handle given at construction, plus the last inserted
 * closing and salutation text and a culture, which callers may read and replace at will.
 */
using System;
using System.Globalization;

namespace rad.ReplyAssistant.Core.UI.InlineResponse {
	public class EmailInlineResponseState {
		private IntPtr m_explorerHandle;
		private string m_LastInsertedClosing;
		private string m_LastInsertedSalutation;
		private CultureInfo m_currentCulture;

		public EmailInlineResponseState(IntPtr explorerHandle) {
			ExplorerHandle = explorerHandle;
		}

		public IntPtr ExplorerHandle {
			get {
				return m_explorerHandle;
			}
			// Only the constructor calls this setter, so the handle stays fixed once the object
			// exists.
			private set {
				m_explorerHandle = value;
			}
		}

		public string LastInsertedClosing {
			get {
				return m_LastInsertedClosing;
			}
			// Stored as given, with no check; null is accepted.
			set {
				m_LastInsertedClosing = value;
			}
		}

		public string LastInsertedSalutation {
			get {
				return m_LastInsertedSalutation;
			}
			set {
				m_LastInsertedSalutation = value;
			}
		}

		public CultureInfo CurrentCulture {
			get {
				return m_currentCulture;
			}
			set {
				m_currentCulture = value;
			}
		}
	}
}
