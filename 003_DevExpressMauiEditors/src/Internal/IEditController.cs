namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// The user actions an editor takes besides typing: a tap on the end or clear icon and the
	/// return key. The platform view (or a host standing in for it) calls these.
	/// </summary>
	public interface IEditController {
		void SendEndIconClicked();
		void SendClearIconClicked();
		void SendCompleted();
	}
}
