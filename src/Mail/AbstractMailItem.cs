/*
 * Provides the shared base for mail items. It builds the header lazily and caches it, offers three
 * save helpers that ask before overwriting an existing file, and tears the item down once, from
 * either Dispose or the finalizer. Subclasses supply all content access and the header itself
 * through the abstract members. TemplateItem<T> adds a typed wrapped object, which its teardown
 * releases.
 */
namespace Zaltenor.Mail {
	using System;
	using System.IO;
	using System.Windows.Forms;
	using Zaltenor.Toys;

	#region abstract for item

	public abstract class AbstractMailItem: IDisposable, ICloneable, IMailItem {

		/// <summary>
		/// Cache for Header, where null means not built yet. Assigning null through the setter
		/// makes the next get call _GetHeader again.
		/// </summary>
		private MailHeader _header;
		/// <summary>
		/// Set after the first _Destroy, so that Dispose followed by finalization tears down only
		/// once.
		/// </summary>
		private bool _destroyed = false;

		/// <summary>
		/// Read only when a header is first built, so changing it later does not refresh a header
		/// already cached.
		/// </summary>
		public static string dateFormat { get; set; }

		public virtual MailHeader Header {
			get {
				if (_header == null) {
					_header = _GetHeader(dateFormat);
				}
				return _header;
			}
			set { _header = value; }
		}

		public bool SaveAttachmentAskIfExists(int index, string path) {
			// Short-circuit: when the file is absent no dialog appears, and otherwise only a Yes
			// answer lets the save run. A No returns false and leaves the file untouched, while
			// exceptions from the save reach the caller.
			bool success = !File.Exists(path) || System.Windows.Forms.DialogResult.Yes == NotifyBox.ShowQuestion(
				Localizer.Form_Question_FileOverwriteCaption,
				Localizer.Form_Question_FileOverwriteText,
				MessageBoxButtons.YesNo);
			if (success) {
				SaveAttachment(index, path);
			}
			return success;
		}

		public bool SaveBodyAskIfExists(string path) {
			bool success = !File.Exists(path) || System.Windows.Forms.DialogResult.Yes == NotifyBox.ShowQuestion(
				Localizer.Form_Question_FileOverwriteCaption,
				Localizer.Form_Question_FileOverwriteText,
				MessageBoxButtons.YesNo);
			if (success) {
				SaveBody(path);
			}
			return success;
		}

		public bool SaveAskIfExists(string path) {
			bool success = !File.Exists(path) || System.Windows.Forms.DialogResult.Yes == NotifyBox.ShowQuestion(
				Localizer.Form_Question_FileOverwriteCaption,
				Localizer.Form_Question_FileOverwriteText,
				MessageBoxButtons.YesNo);
			if (success) {
				Save(path);
			}
			return success;
		}

        // actual members
        public abstract object Clone();

		// additional
        public abstract int AttachmentCount { get; set; }

        // attachments (bound to body)
        public abstract string GetAttachmentName(int index);
        public abstract string GetAttachmentFileName(int index);
        public abstract AttachmentType GetAttachmentType(int index);
        public abstract string GetAttachmentCID(int index);
        public abstract void SaveAttachment(int index, string path);

        // item body
        public abstract BodyType BodyType { get; }
        public abstract string Body { get; }
        public abstract string BodyAsPlainText { get; }

        public abstract void SaveBody(string path);

        public abstract void Save(string path);
        public abstract void SaveToEML(string path);

        public abstract void CopyTo(string path);
        public abstract string GetFileName();

        public abstract string TransportHeader { get; }
        public abstract MailProperty[] Properties { get; }
        public abstract object ItemObject { get; }

        public abstract bool IsUnread { get; }
        public abstract void ExportBodyHTML(string path);
        protected abstract MailHeader _GetHeader(string dateFormat);

		/// <summary>
		/// Dispose does not suppress finalization, so this still runs after Dispose, and the
		/// _destroyed flag makes it skip a second _Destroy.
		/// </summary>
		~AbstractMailItem() {
			if (!_destroyed) {
				_Destroy();
				_destroyed = true;
			}
		}

#region IDisposable Members

		public void Dispose() {
			if (!_destroyed) {
				_Destroy();
				_destroyed = true;
			}
		}

		/// <summary>
		/// Deconstruct
		/// </summary>
		protected virtual void _Destroy() { }
#endregion
	}

	public abstract class TemplateItem<T>: AbstractMailItem {
		private T _itemObject;
		protected TemplateItem(T obj) {
			_itemObject = obj;
		}

		public override object ItemObject {
			get { return _itemObject; }
		}

		public T ItemHandler {
			get {
				return _itemObject;
			}
		}

		/// <summary>
		/// Only drops the reference, so ItemObject and ItemHandler return default(T) afterwards;
		/// nothing is called on the wrapped object here.
		/// </summary>
		protected override void _Destroy() {
			_itemObject = default(T);
		}
	}

	#endregion
}
